using UnityEngine;

/// <summary>
/// Holds the game texts; language_id is the language sent to the server (1 = English).
/// </summary>
public class DIC : Singleton<DIC>
{
    public int language_id = 1;
    // Made with the component, so other Awake/Start methods can read texts before this Awake.
    public LanguageManager LMan = new LanguageManager();
}
