/*
 * Cleans the typed player name, stores it back and saves it as the username. Brackets, angle
 * brackets and semicolons are removed first, then a few accented letters are mapped to plain ones.
 */
using UnityEngine;
using System;
using ElbetixTools;

public class SaveButton : MonoBehaviour
{
  public void OnMouseUp()
  {
    GlobalManager.PlayerName = cleanUp(GlobalManager.PlayerName);
    GlobalManager.SaveUsername(GlobalManager.PlayerName);
    Debug.Log("Saved " + GlobalManager.PlayerName);
  }

  // Security reasons
  private string cleanUp(string s)
  {
    string[] bads = new string[]
    { "(",
      ")",
      "[",
      "]",
      "<",
      ">",
      ";"
    };

    foreach (string b in bads)
      s = s.Replace(b, String.Empty);

    string[] specials = new string[]
    { "Ğ",
      "ğ",
      "Ş",
      "ş",
      "İ",
      "ı",
      "ö",
      "ä",
      "ü"
    };
    string[] replacements = new string[]
    { "G",
      "g",
      "S",
      "s",
      "I",
      "i",
      "o",
      "a",
      "u"
    };

    // The two arrays pair by index, so they must keep the same length and order; for example ş
    // becomes s.
    for (int i = 0; i < specials.Length; ++i)
    {
      s = s.Replace(specials[i], replacements[i]);
    }

    return s;
  }
}
