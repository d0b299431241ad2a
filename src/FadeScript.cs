/*
 * Slides a UI element in or out along one side while fading the alpha of every Image,
 * TextMeshProUGUI and Text beneath it. Start records the resting position and an offset of one
 * full width or height. startFade arms the animation, and Update advances it one tick per frame
 * until it ends, optionally deactivating the object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FadeScript : MonoBehaviour
{
    /**
     * 0=Up
     * 1=Right
     * 2=Down
     * 3=Left
     */
    public int fadeDirectionClockwise = 0;
    private Vector3 finalPosition;

    private Vector3 currentPosition;
    private Vector3 positionModifier;

    private float currentTick = 30f;
    private float maxTicks = 30f;

    private bool fadeInProgress = false;
    private bool fadeIn = false;

    private bool disableWhenDone = false;

    void Start()
    {
        // The resting position is captured once, so the element must already be in place when
        // Start runs; an unknown direction leaves the offset at zero and only alpha changes.
        this.finalPosition = gameObject.GetComponent<RectTransform>().position;
        this.positionModifier = Vector3.zero;

        switch(this.fadeDirectionClockwise)
        {
            case 0:
                this.positionModifier.y = gameObject.GetComponent<RectTransform>().rect.height; break;
            case 1:
                this.positionModifier.x = gameObject.GetComponent<RectTransform>().rect.width; break;
            case 2:
                this.positionModifier.y = -gameObject.GetComponent<RectTransform>().rect.height; break;
            case 3:
                this.positionModifier.x = -gameObject.GetComponent<RectTransform>().rect.width; break;
            default: break;
        }
    }

    public void startFade(bool fadeIn, bool disableWhenDone)
    {
        this.disableWhenDone = disableWhenDone;
        this.fadeIn = fadeIn;
        // Fade in counts ticks down from 30 to 0, and fade out counts up from 0 to 30.
        this.currentTick = (fadeIn) ? this.maxTicks : 0;

        fadeInProgress = true;
    }

    void Update()
    {
        if(fadeInProgress)
        {
            // Progress c is read before the tick moves; position is the resting position plus
            // offset times c, and alpha is 1 minus c. For example, fading in runs ticks 30 down to
            // 0, so c goes from 1 to 0 over 31 frames and ends fully opaque at the resting spot.
            float currentC = this.currentTick / this.maxTicks;

            this.currentTick += ((this.fadeIn) ? -1 : 1);
            
            float currentA = 1 - currentC;

            Color color;

            Image[] img = GetComponentsInChildren<Image>();
            foreach (Image ob in img)
            {
                color = ob.color;
                // Alpha is set outright, replacing any partial transparency a child had.
                color.a = currentA;
                ob.color = color;
            }

            TextMeshProUGUI[] txt = GetComponentsInChildren<TextMeshProUGUI>();
            foreach (TextMeshProUGUI ob in txt)
            {
                color = ob.color;
                color.a = currentA;
                ob.color = color;
            }

            Text[] txtOld = GetComponentsInChildren<Text>();
            foreach (Text ob in txtOld)
            {
                color = ob.color;
                color.a = currentA;
                ob.color = color;
            }

            gameObject.GetComponent<RectTransform>().position = this.finalPosition + this.positionModifier * currentC;
            
            this.currentPosition = gameObject.GetComponent<RectTransform>().position;

            // Stops one step past either end, after the frame at c = 0 or c = 1 has been applied.
            if(this.currentTick < 0 || this.currentTick > this.maxTicks)
            {
                if(this.disableWhenDone)
                    gameObject.SetActive(false);
                
                fadeInProgress = false;
                return;
            }
        }
    }
}
