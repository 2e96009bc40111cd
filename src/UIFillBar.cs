/*
 * A horizontal bar whose total width is set at once or animated, while the fill keeps the same
 * fraction of the content rect. SetWidth with a delay records the start and end widths and times.
 * Update then lerps the layout's preferred width between them and resizes the fill every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFillBar : MonoBehaviour {

    public RectTransform content;
    public RectTransform fill;
    public LayoutElement layout;

    private float targetWidth;
    private float startWidth;
    private float targetTime;
    private float startTime;
    private float percentFilled;

    private Image fillImage;

    private void Awake() {
        fillImage = fill.GetComponent<Image>();
        targetWidth = layout.preferredWidth;
    }

    public void SetFillColor(Color color) {
        Debug.Log("Set Color to " + color);
        if (fillImage == null) {
            fillImage = fill.GetComponent<Image>();
        }
        fillImage.color = color;
    }

    public void SetFill(float percent) {
        fill.sizeDelta = new Vector2(content.rect.width * percent, content.rect.height);
        percentFilled = percent;
    }

    public void SetWidth(float width, float delay) {
        if(delay <= 0) {
            layout.preferredWidth = width;
            targetWidth = width;
        } else {
            startWidth = layout.preferredWidth;
            targetWidth = width;
            startTime = Time.time;
            targetTime = startTime + delay;
        }
    }

    public void Update() {
        if(targetWidth != layout.preferredWidth) {
            // Example: going from 100 to 200 over 0.5 seconds, 0.25 seconds in gives t = 0.5 and a
            // width of 150. Lerp clamps t, so the width lands exactly on 200 and the animation
            // stops.
            layout.preferredWidth = Mathf.Lerp(startWidth, targetWidth, (Time.time - startTime)/(targetTime - startTime));
            SetFill(percentFilled);
        }
        fill.sizeDelta = new Vector2(content.rect.width * percentFilled, content.rect.height);
    }
}
