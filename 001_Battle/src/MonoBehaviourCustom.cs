/*
 * Gives subclasses a static Destroy for a GameObject. For a non-null object it first unhooks
 * sprites from every Image and textures from every RawImage below it, inactive ones included, and
 * destroys its renderers' materials at once. It then queues the object itself for destruction.
 */
using UnityEngine;
using UnityEngine.UI;

public class MonoBehaviourCustom : MonoBehaviour
{

    /// <summary>
    /// Because this method is declared in a derived class, a subclass calling Destroy with a
    /// GameObject gets this method rather than Object.Destroy.
    /// </summary>
    public static void Destroy(GameObject obj)
    {
        if (obj != null)
        {
            var img = obj.GetComponentsInChildren<Image>(true);
            var raw = obj.GetComponentsInChildren<RawImage>(true);
            var renderer = obj.GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < img.Length; i++)
            {
                img[i].sprite = null;
            }
            for (int i = 0; i < raw.Length; i++)
            {
                raw[i].texture = null;
            }
            for (int i = 0; i < renderer.Length; i++)
            {
                var m = renderer[i];
                if (m == null) continue;
                if (m.materials != null)
                {
                    foreach (var mat in m.materials)
                    {
                        DestroyImmediate(mat);
                    }
                }
            }
            raw = null;
            img = null;
            renderer = null;
        }
        Object.Destroy(obj);
    }
}
