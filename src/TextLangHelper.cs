using UnityEngine;

public class TextLangHelper : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Hands this object once, at Start, to the global AddLuaComponentHelper.
        BelmeRio.Util.CallMethod("_G", "AddLuaComponentHelper", new object[] { this.gameObject });
    }
}
