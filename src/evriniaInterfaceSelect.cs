using System;
using UnityEngine;
using ixreLia;

[Serializable]
public class InterfaceSelect
{
    /// Target GameObject to get interface of
    public GameObject target;
    //UI struct:
    public int index;
    /// <summary>
    /// Editor UI state: index selects among candidates to fill behaviourWithInterface.
    /// </summary>
    public MonoBehaviour[] candidates = new MonoBehaviour[] { };
    // MonoBehaviour that implements the required interface
    [SerializeField]
    public MonoBehaviour behaviourWithInterface;
}


/// <summary>
/// includeSelf defaults to false, so the field's own component is meant to be left out of the
/// candidates unless requested.
/// </summary>
public class InterfaceSelectAttribute : PropertyAttribute
{
    public System.Type interfaceType;

    public bool includeSelf;
    public InterfaceSelectAttribute(System.Type interfaceType, bool includeSelf = false)
    {
        this.interfaceType = interfaceType;
        this.includeSelf = includeSelf;
    }
}
