/*
 * An empty MonoBehaviour that only marks the bonus score prefab's object.
 */
using UnityEngine;

public class BonusScoreLabel : MonoBehaviour {
}
