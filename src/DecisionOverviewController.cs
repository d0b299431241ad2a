/*
 * Closes the decision overview window by destroying its own game object.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DecisionOverviewController : MonoBehaviour
{
    public void DestroyWindow()
    {
        Destroy(this.gameObject);
    }
}
