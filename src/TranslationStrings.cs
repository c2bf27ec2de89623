/*
 * Holds one language's list of string-id/translation pairs as a Unity asset and rebuilds a lookup
 * dictionary from that list whenever the asset is enabled. The dictionary is not serialized, so
 * lookups by id only work after RegenerateDictionary has run on the loaded list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable]
public class TranslationStrings : ScriptableObject
{
    [SerializeField]
    public string languageName;
    [SerializeField]
    public List<StringIdWithTranslation> stringsInfo = new List<StringIdWithTranslation>();
    [NonSerialized, HideInInspector]
    public Dictionary<string, StringIdWithTranslation> stringsInfoDict;

    public void RegenerateDictionary()
    {
        if (object.ReferenceEquals(stringsInfoDict, null))
        {
            stringsInfoDict = new Dictionary<string, StringIdWithTranslation>();
        }
        else
        {
            // The dictionary is reused across calls and emptied here, so entries removed from the
            // list do not linger.
            stringsInfoDict.Clear();
        }
        if (!object.ReferenceEquals(stringsInfo, null))
        {
            for (var i = 0; i < stringsInfo.Count; i++)
            {
                if (!stringsInfoDict.ContainsKey(stringsInfo[i].strId))
                {
                    stringsInfoDict.Add(stringsInfo[i].strId, stringsInfo[i]);
                }
                else
                {
                    // A repeated id keeps its first entry under the plain id, and later copies are
                    // stored under the id plus "_" plus the list index. For example, a second
                    // "title" at index 3 becomes "title_3".
                    stringsInfoDict.Add(stringsInfo[i].strId + "_" + i, stringsInfo[i]);
                }
            }
        }
        else
        {
            ixreLia.evriniaDebug.Log("(stringsInfo == null)");
        }
    }

    public void OnEnable()
    {
        RegenerateDictionary();
    }

    [Serializable]
    public class StringIdWithTranslation
    {
        public string strId;
        public string translatedStr;

        public StringIdWithTranslation(string strId, string translatedStr)
        {
            this.strId = strId;
            this.translatedStr = translatedStr;
        }
    }
}
