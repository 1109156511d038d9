/*
 * Shows a chapter card. OnGUI draws a full-screen black texture and the localized chapter number
 * and title, each faded by its own alpha field. End stores a per-chapter seen flag before the base
 * cleanup.
 */
using UnityEngine;

public class Scene001_Chapter : BasicCutscene {
  public float alphaTitle;
  public float alphaBack;
  public Texture2D black;
  public GUISkin skin;
  public int chapterNb = 1;

  public override void Init() {
    base.Init();
  }

  public override void End(string info) {
    SavedGame.Get().story["chapter" + chapterNb + "Seen"] = "Seen";
    base.End(info);
  }

  /// <summary>
  /// Chapter 1 chains into the hero-sleep cutscene, chapter 2 starts a dialog, and any other number
  /// does nothing.
  /// </summary>
  public void LaunchHeroSleepCutscene() {
    if (chapterNb == 1) {
      CutSceneManager.Get().Play("Scene005_heroSleeps");
    }
    if (chapterNb == 2) {
      MasterManager.dialogPlayer.Play("talTakening1");
    }
  }

  void OnGUI() {
    int w = Screen.width;
    int h = Screen.height;
    GUI.skin = skin;
    GUI.depth = 11;

    if (alphaTitle == 0f && alphaBack == 0f) {
      return;
    }

    float fontFactor = MasterManager.fontFactor * h;
    // The shared skin's label font size and alignment are saved here and restored after drawing,
    // so other GUI code using the skin keeps its settings.
    int fontSize = skin.label.fontSize;
    TextAnchor alignment = skin.label.alignment;

    skin.label.fontSize = (int)(80f * fontFactor);
    skin.label.alignment = TextAnchor.MiddleCenter;
    skin.label.normal.textColor = new Color(1f, 1f, 1f, alphaTitle);
    GUI.color = new Color(1f, 1f, 1f, alphaBack);
    GUI.DrawTexture(new Rect(0f, 0f, w, h), black);
    GUI.Label(new Rect(0f, 0f, w, h), MasterManager.Get().globalLocalization.GetLine("chapter" + chapterNb) + "\n\n-\n\n" + MasterManager.Get().globalLocalization.GetLine("chapterTitle" + chapterNb));
    skin.label.alignment = alignment;
    skin.label.fontSize = fontSize;
  }
}
