/*
 * Lists the supported languages, indexed from zero.
 */
using UnityEngine;

public enum LanguageType
{
    Language_English = 0,
    Language_German,
    Language_Japanese,
    Languase_Spanish,
    /// <summary>
    /// This is set explicitly to 4, matching entries 0 to 3 above, so adding a language means
    /// raising it too.
    /// </summary>
    LanguageCount = 4,

}
