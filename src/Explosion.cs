/*
 * Plays a 4 × 4 sprite-sheet animation by moving the texture offset one cell every `speed`
 * seconds, then destroys the object. It can optionally spin the object each frame.
 */
using UnityEngine;

public class Explosion: MonoBehaviour
{
    #region private


    /// <summary>
    /// Current column and row of the sprite sheet; each cell spans 0.25 of the texture.
    /// </summary>
    private int x = 0;
    private int y = 0;
    private float nextFire = 0;

    #endregion

    #region public
    public float speed = 0.03f;
    public bool end =false;
    public  bool rotate= false;
    #endregion
    void LateUpdate()
    {
        if (Time.time > nextFire && !end)
        {
            if (y < 4)
            {
                if (x < 5)
                {
                    // Column x and row y select the offset. x wraps to 0 at 4, so each row shows
                    // columns 0 to 3, and rows 0 to 3 give 16 frames.
                    GetComponent<Renderer>().material.mainTextureOffset = new Vector2(0.25f * x, 0.25f * y);
                    x++;
                }

                if (x == 4)
                {
                    y++;
                    x = 0;
                }
                nextFire = Time.time + speed;
            }
            // The object goes one step after the last frame, so that frame is shown.
            else if (x == 0 && y == 4)
            {
                end = true;
                Destroy(gameObject);
            }
        }

        if(rotate)
        {
            // Rotates 2 degrees about the local x axis every frame, independent of the frame
            // timer.
            transform.Rotate(new Vector3(2, 0, 0));
        }
    }
}
