// A plain stand-in for TextMeshPro, so that the game's scripts build and run without Unity.
// It is not TextMeshPro's code: a text keeps what the scripts write to it.
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Abstract in TextMeshPro; here it can be added itself.
    /// </summary>
    public class TMP_Text : Component
    {
        public string text = "";
        public Color color = Color.white;
    }
}
