/*
 * Lays sprites end to end and scrolls them as one looping strip. Setting position rebuilds the
 * layout, shifts each sprite and wraps any that leave the strip to the other end. Awake and
 * OnValidate reset the position to 0, in edit mode too.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class SpriteCycle : MonoBehaviour
{
    public List<SpriteRenderer> spriteRenderers = new List<SpriteRenderer> ();
    [Range (0, 1)] public float offset;
    float totalWidth = 1;

    float mPosition;
    public float position {
        get {
            return mPosition;
        }
        set {
            var scl = this.transform.localScale.x;
            mPosition = value;
            if (scl > 0) {
                // Dividing by the x scale counts position in unscaled units: scale 2 and value 10
                // give 5.
                mPosition /= scl;
            }
            var pos = Vector3.zero;
            totalWidth = 0;
            for (int i = 0; i < spriteRenderers.Count; i++) {
                var sr = spriteRenderers [i];
                if (sr && sr.sprite) {
                    sr.transform.localPosition = pos;
                    pos.x += sr.sprite.bounds.size.x;
                    totalWidth += sr.sprite.bounds.size.x;
                }
            }
            // The result keeps the sign: with total width 6, position -8 gives -2 and position 8
            // gives 2.
            var fpos = mPosition % totalWidth;
            for (int i = 0; i < spriteRenderers.Count; i++) {
                var sr = spriteRenderers [i];
                if (sr && sr.sprite) {
                    var lpos = sr.transform.localPosition + Vector3.right * fpos;
                    if (lpos.x <= -sr.sprite.bounds.size.x) {
                        lpos.x += totalWidth;
                    } else if (lpos.x > totalWidth) {
                        lpos.x -= totalWidth;
                    }
                    // Shifts the whole strip left by a fraction of its width.
                    lpos.x -= offset * totalWidth;
                    sr.transform.localPosition = lpos;
                }
            }
        }
    }
    void Awake () {
        position = 0;
    }
    
    void OnValidate () {
        position = 0;
    }
}
