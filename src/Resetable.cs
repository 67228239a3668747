/*
 * Abstract MonoBehaviour base requiring each subclass to implement its own Reset.
 */
using UnityEngine;

public abstract class Resetable : MonoBehaviour
{
    public abstract void Reset();
}
