/*
 * Draws a full-screen fade whose colour moves linearly toward a goal, and a help text across the
 * bottom fifth of the screen.
 */
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    public Texture2D fadeTexture;

    public string helpText;

    private Color fade = new Color(0f, 0f, 0f, 0f);

    private Color fadeStart;

    private Color fadeGoal = new Color(0f, 0f, 0f, 0f);

    private float fadeDuration;

    private float fadeTime;

    // The fade reaches color in speed seconds.
    public void SetFadeGoal(Color color, float speed)
    {
        // The fade starts from its current colour, so a goal set during a fade goes on from there
        // without a jump.
        fadeStart = fade;
        fadeGoal = color;
        fadeDuration = speed;
        fadeTime = 0f;
    }

    public void ClearHelp()
    {
        helpText = null;
    }

    public void ClearAll()
    {
        ClearHelp();
    }

    void Update()
    {
        fadeTime += Time.deltaTime;
        // Color.Lerp clamps, so the fade holds at the goal after speed seconds, and a speed of 0
        // or less jumps straight to it. For example, going from alpha 0 to 1 in 2 s gives alpha
        // 0.25 at 0.5 s.
        fade = fadeDuration > 0f ? Color.Lerp(fadeStart, fadeGoal, fadeTime / fadeDuration) : fadeGoal;
    }

    void OnGUI()
    {
        // Nothing is drawn while the fade is fully transparent.
        if(fade.a > 0f)
        {
            Color old = GUI.color;
            GUI.color = fade;
            GUI.DrawTexture(new Rect(0f, 0f, Screen.width, Screen.height), fadeTexture);
            GUI.color = old;
        }
        if(helpText != null)
            GUI.Label(new Rect(0f, Screen.height * 0.8f, Screen.width, Screen.height * 0.2f), helpText);
    }
}
