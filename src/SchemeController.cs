/*
 * Handles URLs opened from outside the app. The static UrlReceive parses the query string and,
 * when a room parameter is present, either sends the player to that multiplayer room at once or
 * saves the id in PlayerPrefs under ReceiveMultiRoomId. The GameObject survives scene loads.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using UnityEngine;

public class SchemeController : MonoBehaviour
{
    private static bool s_IsReceived = false;

    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    public static void UrlReceive(string callbackData)
    {
        Debug.Log("++ UrlReceive  callbackData : " + callbackData);
        // new Uri throws on a string that is not an absolute URI; Query keeps its leading '?'.
        Uri uri = new Uri(callbackData);
        string query = uri.Query;
        Debug.Log("++++ query : " + query);


        if (!String.IsNullOrEmpty(query))
        {
            Dictionary<string, string> dic = ParseQueryString(query);
            string callbackDataStr = string.Empty;
            if (dic.ContainsKey("room"))
            {
                callbackDataStr = callbackDataStr + "room: " + dic["room"] + "\n";

                var tmpRoomId = dic["room"];

                // Only scenes ordered after DungeonCode join the room now; earlier scenes just
                // save the id.
                if (SceneControl.NowScene > SceneType.DungeonCode)
                {
                    GameDataManager.Instance.GoToMultiRoom(tmpRoomId);
                }
                else
                {
                    PlayerPrefs.SetString("ReceiveMultiRoomId", tmpRoomId);
                    PlayerPrefs.Save();
                }
            }
            Debug.Log(" callbackDataStr : " + callbackDataStr);
        }
    }


    /// <summary>
    /// Splits the query on '&amp;' and '=', and strips the '?' left on the first key.
    /// Comma-separated values are added under one key, and NameValueCollection's indexer joins them
    /// again with commas. Example: '?room=12' gives key 'room' and value '12'.
    /// </summary>
    private static Dictionary<string, string> ParseQueryString(string query)
    {
        var nv = new System.Collections.Specialized.NameValueCollection();

        bool bf = true;

        foreach (string vp in query.Split('&'))
        {
            string[] singlePair = vp.Split('=');

            string v = singlePair.Length == 1 ? null :
                Uri.UnescapeDataString(singlePair[0]).Replace('+', ' ');

            if (bf)
            {
                if (!String.IsNullOrEmpty(v) && v.Contains("?"))
                {
                    v = v.Replace("?", string.Empty);
                }

                bf = false;
            }

            string[] arr = Uri.UnescapeDataString(singlePair.Length == 1 ? singlePair[0] :
                        singlePair[1]).Replace('+', ' ').Split(',');

            foreach (string q in arr)
                nv.Add(v, q);
        }

        Dictionary<string, string> dic = nv.Cast<string>()
            .Select(n => n)
            .ToDictionary(n => n, m => nv[m]);

        return dic;
    }
}
