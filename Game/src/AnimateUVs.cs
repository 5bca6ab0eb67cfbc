/*
 * Scrolls the assigned material's main texture each frame by elapsed time times speed, also
 * running in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AnimateUVs : MonoBehaviour
{
    public Material material;
    public Vector2 speed = new Vector2( 1.5f, 0.0f );

    void Update()
    {
        // Each axis is wrapped with %, so at Time.time 2.5 the x offset is 3.75 % 1 = 0.75; with a
        // negative speed C# % keeps the sign, giving values between -1 and 0.
        Vector2 offset = Time.time * speed;
        offset.x %= 1;
        offset.y %= 1;
        material.SetTextureOffset( "_MainTex", offset );
    }
}
