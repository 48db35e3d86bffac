/*
 * Provides a fixed table of expression images for a tutorial character and loads the asset bundle
 * that holds them. The static constructor builds the table once. Every entry shares the same
 * bundle name, position, scale and colour, and entries differ only by expression pattern and file
 * name. GetCharaImageData looks up an entry by pattern. LoadTutorialCharaImage loads that same
 * bundle path and reports completion through a callback whether loading succeeded or failed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TutorialCharaImageParam
{
    public string charName;
    public string pattern;
    public float scale;
    public float x;
    public float y;
    public float r;
    public float g;
    public float b;
    public float a;
    public string bundleName;
    public string fileName;

    /// <summary>
    /// Only pattern and fileName vary between entries. The other fields get fixed defaults: scale
    /// 1, position (0, 180) and every colour component 255.
    /// </summary>
    public TutorialCharaImageParam(string pattern, string fileName)
    {
        this.pattern = pattern;
        this.fileName = fileName;
        this.charName = "チビナス";
        this.bundleName = "Story/Character/2";
        this.scale = 1f;
        this.x = 0f;
        this.y = 180f;
        this.r = 255f;
        this.g = 255f;
        this.b = 255f;
        this.a = 255f;
    }
}
public class TutorialCharaImage
{
    /// <summary>
    /// Filled once by the static constructor before the class is first used.
    /// </summary>
    public static List<TutorialCharaImageParam> charaImageDatas;

    static TutorialCharaImage()
    {
        // Patterns are the lookup keys, and file names may repeat across entries, as joy.png does
        // here.
        List<TutorialCharaImageParam> list = new List<TutorialCharaImageParam>();
        list.Add(new TutorialCharaImageParam("怒り", "anger.png"));
        list.Add(new TutorialCharaImageParam("赤面", "blush.png"));
        list.Add(new TutorialCharaImageParam("ドヤ顔", "boastful.png"));
        list.Add(new TutorialCharaImageParam("負傷", "damage.png"));
        list.Add(new TutorialCharaImageParam("ガッツポーズ", "guts_pose.png"));
        list.Add(new TutorialCharaImageParam("楽しい", "happy.png"));
        list.Add(new TutorialCharaImageParam("やる気", "motivation.png"));
        list.Add(new TutorialCharaImageParam("疑問", "interrogative.png"));
        list.Add(new TutorialCharaImageParam("喜び", "joy.png"));
        list.Add(new TutorialCharaImageParam("悔しい", "mortifying.png"));
        list.Add(new TutorialCharaImageParam("普通", "joy.png"));
        list.Add(new TutorialCharaImageParam("悪だくみ", "plot.png"));
        list.Add(new TutorialCharaImageParam("悲しい", "sad.png"));
        list.Add(new TutorialCharaImageParam("叫ぶ", "shout.png"));
        list.Add(new TutorialCharaImageParam("唖然", "dumbfounded.png"));
        list.Add(new TutorialCharaImageParam("驚き", "surprise.png"));
        charaImageDatas = list;
    }

    public static TutorialCharaImageParam GetCharaImageData(string pattern)
    {
        // Returns the first entry whose pattern equals the argument exactly, or null when no entry
        // matches.
        return charaImageDatas.Find(delegate(TutorialCharaImageParam p)
        {
            return p.pattern == pattern;
        });
    }

    public static void LoadTutorialCharaImage(Action _callback)
    {
        Debug.Log("++ LoadTutorialCharaImage");
        // This path is the same as the bundleName that every table entry gets by default.
        AssetBundleManager.Instance.LoadAssetBundle("Story/Character/2", delegate(bool _isSuccess, string _error)
        {
            if (_isSuccess)
            {
                Debug.Log("ロード成功 : LoadTutorialCharaImage");
            }
            else
            {
                Debug.Log("ロード失敗 : " + _error);
            }
            // The callback runs after both success and failure, so it does not tell the caller
            // whether the images are available. A null callback is allowed.
            if (_callback != null)
            {
                _callback();
            }
        });
    }
}
