/*
 * Keeps a game clock as a base DateTime plus real seconds elapsed since it was last set. The one
 * kept instance survives scene loads and starts from the device's local time. Unix conversions use
 * a time nine hours ahead of UTC.
 */
using UnityEngine;
using System;

public class GameTimeManager : SingletonMonoBehaviour<GameTimeManager> {

    DateTime gameDateTime;
    float startTime;

    void Awake() {
        // Extra copies destroy their own GameObject, so only the registered instance sets the
        // clock.
        if (this != SingletonMonoBehaviour<GameTimeManager>.Instance) {
            Destroy(this.gameObject);
            return;
        }
        DontDestroyOnLoad(this.gameObject);

        SetGameTime(DateTime.Now);
    }

    void Start () {
		
	}

    void Update() {

    }

    public void SetGameTime(DateTime dateTime) {
        gameDateTime = dateTime;
        // Both setters restart the elapsed count here.
        startTime = Time.realtimeSinceStartup;
    }

    public void SetGameTime(long unixTime) {
        gameDateTime = UnixTimeToDateTime(unixTime);
        startTime = Time.realtimeSinceStartup;
    }

    public DateTime GetTime() {
        // With a base of 12:00:00 and 90.5 real seconds passed, GetTime returns 12:01:30.5.
        float timeDiff = Time.realtimeSinceStartup - startTime;
        return gameDateTime.AddSeconds(timeDiff);
    }


    public long GetTimeToUnixTime() {
        return DateTimeToUnixTime(GetTime());
    }


    // UnixTimeの変換
    public DateTime UnixTimeToDateTime(long unixTime) {
        // DateTimeの作成.
        DateTime src = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        // DateTimeに1970/1/1からの差分を加算.
        //UTCtoJST
        DateTime ret = src.AddSeconds(unixTime).ToUniversalTime().AddHours(9);

        return ret;
    }

    // DateTimeのUnix変換
    public long DateTimeToUnixTime(DateTime dateTime) {

        // DateTimeの作成.
        DateTime src = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

        // Undoes the nine-hour shift, so 1970/1/1 09:00 gives 0.
        DateTime nowTime = dateTime.AddHours(-9);

        // 1970/1/1からの差分を計算.
        double unixTime = (nowTime - src).TotalSeconds;
        // The cast drops fractional seconds.
        return (long)unixTime;
    }

    //yyyy/MM/dd HH:mm:ss
    public long StringToUnixTime(string strTime) {
        // A string that doesn't match the pattern throws a FormatException.
        DateTime setTime = DateTime.ParseExact(strTime, "yyyy/MM/dd HH:mm:ss", null);

        long ret = DateTimeToUnixTime(setTime);

        return ret;
    }

    public DateTime DateTimeAddSeconds(double _add) {
        DateTime ret = GetTime().AddSeconds(_add);

        return ret;
    }
}
