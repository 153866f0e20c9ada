/*
 * Turns a landing cube number into a market effect on the player's balance and decides when the
 * game ends. PlayerMovement reaches it through the static Instance, first to show dice values and
 * then, after each move, to call HandleEventForCube. That method looks up the cube's row in
 * marketDatabase, changes stockValue, redraws the balance and checks the capital thresholds. Each
 * end path disables the player and shows the restart button.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Profit and Loss move the balance by amount, GameOver ends the game at once, and None leaves the
/// balance unchanged but still runs the end checks.
/// </summary>
public enum MarketAction { None, Profit, Loss, GameOver }

/// <summary>
/// One event row; cubeNumber is compared with the 1-based cube number the player lands on, so rows
/// are numbered from 1.
/// </summary>
[System.Serializable]
public struct CubeEventData
{
    public int cubeNumber;
    public string eventName;
    public MarketAction action;
    public float amount;
}

public class GameManager : MonoBehaviour
{
    public static GameManager Instance;

    [Header("UI Элементы")]
    public TMP_Text stock_value;
    public TMP_Text dice_result;
    public TMP_Text fin_result; // ╨в╨╡╨║╤Б╤В ╨┐╤А╨╛╨▓╨╡╤А╨║╨╕ ╤Д╨╕╨╜╨░╨╗╤М╨╜╨╛╨│╨╛ ╤Г╤Б╨╗╨╛╨▓╨╕╤П
    public Button restartButton;

    [Header("Таблица событий биржи (36 кубиков)")]
    public List<CubeEventData> marketDatabase = new List<CubeEventData>();

    private void Awake()
    {
        Instance = this;
        Screen.SetResolution(1000, 720, false);
    }

    private void Start()
    {
        // Shows 10000, the default starting stockValue of PlayerMovement; the zero pair makes
        // UpdateDiceUI show the press-Space prompt.
        UpdateBalanceUI(10000);
        UpdateDiceUI(0, 0);

        if (restartButton != null) restartButton.gameObject.SetActive(false);
        if (fin_result != null) fin_result.text = "";
    }

    private void ShowEndGameUI()
    {
        if (restartButton != null)
        {
            restartButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Reloading the active scene by build index rebuilds its objects, so balance, position and the
    /// hidden restart button return to their starting state.
    /// </summary>
    public void RestartGame()
    {
        // ╨Я╨╡╤А╨╡╨╖╨░╨│╤А╤Г╨╢╨░╨╡╨╝ ╤В╨╡╨║╤Г╤Й╤Г╤О ╤Б╤Ж╨╡╨╜╤Г, ╤З╤В╨╛╨▒╤Л ╨▓╤Б╨╡ DontDestroyOnLoad ╨╕ ╤Б╤В╨░╤В╤Г╤Б╤Л ╤Б╨▒╤А╨╛╤Б╨╕╨╗╨╕╤Б╤М
        SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex);
    }

    public void UpdateBalanceUI(float currentBalance)
    {
        if (stock_value != null)
        {
            stock_value.text = $"Активы: {currentBalance}$";
            stock_value.color = currentBalance < 0 ? Color.red : Color.white;
        }
    }

    public void UpdateDiceUI(int d1, int d2)
    {
        if (dice_result != null)
        {
            // Both dice zero is the idle marker used by Start; real rolls are 1 to 6 each, so 3
            // and 4 show as 3 + 4 = 7.
            dice_result.text = (d1 == 0 && d2 == 0) ? "Бросьте кубики (Пробел)" : $"Выпало: {d1} + {d2} = {d1 + d2}";
        }
    }

    public void HandleEventForCube(int cubeNumber, PlayerMovement player)
    {
        // Find returns a default struct when no row matches, leaving eventName null, so the switch
        // is skipped and only the balance refresh and end checks run; with duplicate numbers the
        // first row wins.
        CubeEventData eventCell = marketDatabase.Find(x => x.cubeNumber == cubeNumber);

        if (!string.IsNullOrEmpty(eventCell.eventName))
        {
            switch (eventCell.action)
            {
                case MarketAction.Profit:
                    player.stockValue += eventCell.amount;
                    fin_result.text = $"{eventCell.eventName}: + {eventCell.amount}$";
                    break;
                case MarketAction.Loss:
                    player.stockValue -= eventCell.amount;
                    fin_result.text = $"{eventCell.eventName}: - {eventCell.amount}$";
                    break;
                // Returns before the capital checks, so only the finish-cube verdict applies.
                case MarketAction.GameOver:
                    TriggerStandardGameOver(player);
                    return; // ╨Т╤Л╤Е╨╛╨┤╨╕╨╝ ╤Б╤А╨░╨╖╤Г, ╤В╨░╨║ ╨║╨░╨║ ╤Д╨╕╨╜╨╕╤И!
            }
        }

        UpdateBalanceUI(player.stockValue);

        // ╨Я╤А╨╛╨▓╨╡╤А╤П╨╡╨╝ ╤Г╤Б╨╗╨╛╨▓╨╕╤П/╨┐╤А╨╛╨╕╨│╤А╤Л╤И ╨┐╨╛╤Б╨╗╨╡ ╨║╨░╨╢╨┤╨╛╨│╨╛ ╤Б╨╛╨▒╤Л╤В╕╕╤П
        CheckCapitalEndConditions(player);
    }

    // ╨Ь╨╡╤В╨╛╨┤ ╨┐╤А╨╛╨▓╨╡╤А╨║╨╕ ╨▓╤Л╨╕╨│╤А╤Л╤И╨░/╨┐╤А╨╛╨╕╨│╤А╤Л╤И╨░ ╨╜╨░ ╤Б╤Г╨╝╨╝╨╡ ╨░╨║╤В╨╕╨▓╨╛╨▓
    private bool CheckCapitalEndConditions(PlayerMovement player)
    {
        // Win at 30000 or more is tested before loss at -20000 or less; true means the game ended.
        Animator anim = player.GetComponent<Animator>();

        // ╨г╤Б╨╗╨╛╨▓╨╕╨╡ ╨┐╨╛╨▒╨╡╨┤╤Л: ╨С╨░╨╗╨░╨╜╤Б ╨┐╤А╨╕╨▓╤Л╤Б╨╕╨╗ 30 000 ╤А╤Г╨▒╨╗╨╡╨╣
        if (player.stockValue >= 30000f)
        {
            if (fin_result != null)
            {
                fin_result.text = $"Успех! Вы утроили капитал: {player.stockValue}$. Рынок завоеван!";
                fin_result.color = Color.green;
            }
            if (anim != null) anim.SetTrigger("doWin");
            // Disabling PlayerMovement stops its Update, so Space no longer starts rolls.
            player.enabled = false;
            ShowEndGameUI();
            return true;
        }

        // ╨Я╤А╨╛╨╕╨│╤А╤Л╤И: ╨С╨░╨╗╨░╨╜╤Б ╨╛╨┐╤Г╤Б╤В╨╕╨╗╤Б╤П ╨╜╨╕╨╢╨╡ -20 000 ╤А╤Г╨▒╨╗╨╡╨╣
        if (player.stockValue <= -20000f)
        {
            if (fin_result != null)
            {
                fin_result.text = $"Банкротство! Ваш долг: {player.stockValue}$. Вы отстранены от торгов.";
                fin_result.color = Color.red;
            }
            if (anim != null) anim.SetTrigger("doLose");
            player.enabled = false;
            ShowEndGameUI();
            return true;
        }

        return false;
    }

    // ╨б╤В╨░╨╜╨┤╨░╤А╤В╨╜╨╛╨╡ ╨╖╨░╨▓╨╡╤А╤И╨╡╨╜╨╕╨╡ ╨╕╨│╤А╤Л, ╨╡╤Б╨╗╨╕ ╨╕╨│╤А╨╛╨║ ╨┤╨╛╤И╤С╨╗ ╨┤╨╛ ╤Д╨╕╨╜╨╕╤И╨╜╨╛╨╣ ╨║╨╗╨╡╤В╨║╨╕
    private void TriggerStandardGameOver(PlayerMovement player)
    {
        Debug.Log("🏁 Игра окончена! Вы встали на финишный кубик.");

        Animator anim = player.GetComponent<Animator>();

        // Only a balance strictly above the 10000 start wins; ending on exactly 10000 takes the
        // loss branch.
        if (player.stockValue > 10000f)
        {
            if (fin_result != null)
            {
                fin_result.text = $"Успех! Вы заработали {player.stockValue}$. Рынок покорен!";
                fin_result.color = Color.green;
            }
            if (anim != null) anim.SetTrigger("doWin");
        }
        else
        {
            if (fin_result != null)
            {
                fin_result.text = $"Провал! Итоговый капитал {player.stockValue}$. Вы обанкротились.";
                fin_result.color = Color.red;
            }
            if (anim != null) anim.SetTrigger("doLose");
        }

        player.enabled = false;
        ShowEndGameUI();
    }

    // ╨Я╨╡╤А╨╡╤Е╨╛╨┤ ╨▓ ╨║╤А╨╕╨┐╤В╨╛-╨▒╨╕╤А╨╢╤Г
    public void OpenCryptoSite()
    {
        Application.OpenURL("https://free-rates.ru");
    }
}
