/*
 * An empty MonoBehaviour; GameManager holds it as its ad popup panel.
 */
using UnityEngine;

public class AdPopupPanel : MonoBehaviour {
}
