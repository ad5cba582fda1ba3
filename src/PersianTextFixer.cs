/*
 * Runs the attached Text's content through PersianFixer.FixText once at start, or again from the
 * context menu.
 */
using UnityEngine;

public class PersianTextFixer : MonoBehaviour {
    [ContextMenu("FixText")]
    void Start () {
        var label = gameObject.GetComponent<UnityEngine.UI.Text>();
        label.text = UnityPersianSupport.PersianFixer.FixText(label.text, false);
    }
}
