/*
 * Places the attached camera in a screen corner by setting its normalized viewport rectangle once
 * at start. size is the fraction of screen width and height, alignment picks the corner, and
 * viewport coordinates start at the bottom-left.
 */
using UnityEngine;

public class SpeedoHUD : MonoBehaviour 
{

    public enum SpeedoMeterAlighn {TopLeft, TopRight, BottomLeft, BottomRight}; 
    public Vector2 size;
    private Vector2 offset;

    public SpeedoMeterAlighn alighnment = SpeedoMeterAlighn.BottomRight;
    
    // Use this for initialization
    void Start()
    {
        switch(alighnment)
        {
            case SpeedoMeterAlighn.TopLeft:
                offset.x = 0;
                offset.y = 1-size.y;
                break;
            case SpeedoMeterAlighn.TopRight:
                // Example: size.x 0.3 gives offset.x 0.7, so the view spans 0.7 to 1.0 across.
                offset.x = 1 - size.x;
                offset.y = 1-size.y;
                break;
            case SpeedoMeterAlighn.BottomLeft:
                offset.x = 0;
                offset.y = 0;
                break;
            case SpeedoMeterAlighn.BottomRight:
                offset.x = 1 -size.x;
                offset.y = 0;
                break;
        }

        camera.rect = new Rect(offset.x, offset.y, size.x, size.y);
    }

    // Update is called once per frame
    void Update()
    {

    }

}
