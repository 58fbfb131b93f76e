using System;
using System.Collections.Generic;

/// <summary>
/// One save slot as SaveManager writes it with JsonUtility.
/// </summary>
[Serializable]
public class GameData
{
    /// <summary>CMS ids of the mutators saved for the next boss.</summary>
    public List<string> mutatorIds = new();
}
