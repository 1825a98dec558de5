/*
 * Abstract Unity component base: subclasses supply a title and refresh content.
 */
using UnityEngine;

public abstract class BaseRankingView : MonoBehaviour
{
    [SerializeField]
    protected Transform content;

    public abstract string GetTitle();

    public abstract void Refresh();
}
