/*
 * Moves the player around a looping 36-cell board when Space is pressed. ThrowDiceRoutine waits
 * out the throw animation, rolls two dice, reports them to GameManager and starts MoveSteps, which
 * walks cell by cell through waypoints and then hands the landing cube to GameManager. isMoving
 * blocks a new roll until the walk ends.
 */
using System.Collections;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    [Header("Настройки поля")]
    public Transform[] waypoints;
    public int currentCellIndex = 0;

    [Header("Состояние игрока")]
    public float stockValue = 10000f;
    public float moveSpeed = 0.0001f;
    public float rotationSpeed = 1f;

    private bool isMoving = false;
    private Animator anim;

    void Start()
    {
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        // isMoving stays true from the roll to the end of the walk, so extra presses are ignored.
        if (Input.GetKeyDown(KeyCode.Space) && !isMoving)
        {
            StartCoroutine(ThrowDiceRoutine());
        }
    }

    IEnumerator ThrowDiceRoutine()
    {
        isMoving = true;


        if (anim != null) anim.SetTrigger("doThrow");

        // ╨Ц╨┤╨╡╨╝ ╨┐╨╛╨║╨░ ╨╖╨░╨║╨╛╨╜╤З╨╕╤В╤Б╤П ╨░╨╜╨╕╨╝╨░╤Ж╨╕╤П ╨▒╤А╨╛╤Б╨║╨░ ╨║╤Г╨▒╨╕╨║╨░ (╨╜╨░╨┐╤А╨╕╨╝╨╡╤А, 2.5 ╤Б╨╡╨║╤Г╨╜╨┤╤Л)
        yield return new WaitForSeconds(2.5f);

        // The int overload excludes the upper bound, so each die is 1 to 6 and totalSteps 2 to 12.
        int dice1 = Random.Range(1, 7);
        int dice2 = Random.Range(1, 7);
        int totalSteps = dice1 + dice2;

        if (GameManager.Instance != null) GameManager.Instance.UpdateDiceUI(dice1, dice2);
        Debug.Log($"Анимация броска! Выпало: {dice1} + {dice2} = {totalSteps}. Игрок бежит!");

        // ╨Ц╨┤╨╡╨╝ ╨╛╤Б╤В╨░╨╗╤М╨╜╨╛╨╡ ╨▓╤А╨╡╨╝╤П ╨░╨╜╨╕╨╝╨░╤Ж╨╕╨╕
        yield return new WaitForSeconds(1.5f);

        StartCoroutine(MoveSteps(totalSteps));
    }

    IEnumerator MoveSteps(int steps)
    {
        isMoving = true;
        if (anim != null) anim.SetBool("isWalking", true); 

        for (int i = 0; i < steps; i++)
        {
            // Index 34 with 4 steps visits 35, 0, 1, 2.
            currentCellIndex = (currentCellIndex + 1) % 36; // ╨ж╨╕╨║╨╗╨╕╤З╨╡╤Б╨║╨╛╨╡ ╨┐╨╛╨╗╨╡

            Vector3 targetPosition = waypoints[currentCellIndex].position;
            // Keeps the current height so only horizontal position changes.
            targetPosition.y = transform.position.y;

            while (Vector3.Distance(transform.position, targetPosition) > 0.05f)
            {
                transform.position = Vector3.MoveTowards(transform.position, targetPosition, moveSpeed * Time.deltaTime);

                // ╨Ю╨▒╤А╨░╤Й╨╡╨╜╨╕╨╡
                if (anim != null) anim.speed = moveSpeed * 0.004f;

                Vector3 moveDirection = (targetPosition - transform.position).normalized;
                // LookRotation needs a non-zero direction, so rotation is skipped once on target.
                if (moveDirection != Vector3.zero)
                {
                    Quaternion targetRotation = Quaternion.LookRotation(moveDirection);
                    transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, rotationSpeed * Time.deltaTime);
                }
                yield return null;
            }
            if (anim != null) anim.speed = 1f;
            // The loop stops within 0.05 units, so the token is snapped exactly onto the cell.
            transform.position = targetPosition;

            if (i < steps - 1) yield return new WaitForSeconds(0.05f);
        }

        if (anim != null) anim.SetBool("isWalking", false);
        isMoving = false;

        // ╨Я╤А╨╕╨╝╨╡╨╜╤П╨╡╨╝ ╤Н╤Д╤Д╨╡╨║╤В ╨║╨╗╨╡╤В╨║╨╕
        ApplyCellEvent();
    }

    private void ApplyCellEvent()
    {
        // Index 0 maps to cube 1 and index 35 to cube 36.
        int actualCubeNumber = currentCellIndex + 1;

        if (GameManager.Instance != null)
        {
            GameManager.Instance.HandleEventForCube(actualCubeNumber, this);
        }
    }

    void Awake()
    {
        Screen.SetResolution(1280, 720, false);
    }
}
