/*
 * Binds a public method of one component to a public delegate-typed field or property of another
 * at runtime through reflection, as set up in the serialized fields. After deserialization the
 * binding is handed to evriniaManagerMonoBehaviour.StaticQueueEvent instead of being done right
 * away. MyAwake can also do it directly, and the non-serialized flag lets whichever path runs
 * first be the only one that assigns. ActionAttribute carries the return and parameter types that
 * describe the expected delegate signature.
 */
using System;
using System.Reflection;
using UnityEngine;

[Serializable]
public class ActionAssigner : ISerializationCallbackReceiver
{
    /// Target GameObject
    public GameObject target;
    public string method;

    [SerializeField]
    public MonoBehaviour assignToComponent;
    [SerializeField]
    public string assignToFieldName;
    [SerializeField]
    public MonoBehaviour assignWhatMB;
    [SerializeField]
    public string assignWhatMethodName;

    /// <summary>
    /// Parallel choice arrays with index picking one entry; AssignDelegate itself reads only
    /// assignWhatMB and assignWhatMethodName.
    /// </summary>
    public int index;
    public string[] candidates = new string[] { };
    public MonoBehaviour[] candidatesMB = new MonoBehaviour[] { };
    public string[] candidatesMethodName = new string[] { };

    /// <summary>
    /// Not serialized, so it starts false after every load; it stops MyAwake and the queued
    /// callback from both assigning.
    /// </summary>
    [NonSerialized]
    bool _alreadyAssigned;


    /// <summary>
    /// Assigns immediately once target, both components and both names are set; otherwise it
    /// returns without setting the flag, so a later call can still succeed.
    /// </summary>
    public void MyAwake()
    {
        if (_alreadyAssigned)
            return;
        if (object.ReferenceEquals(target, null))
        {
            return;
        }
        if ((object.ReferenceEquals(assignToComponent, null))||(object.ReferenceEquals(assignWhatMB, null)))
            return;
        if ((String.IsNullOrEmpty(this.assignToFieldName)) || (String.IsNullOrEmpty(this.assignWhatMethodName)))
            return;
        _alreadyAssigned = true;
        
        AssignDelegate();
    }

    public void OnBeforeSerialize()
    {
    }
    public void OnAfterDeserialize()
    {
        // Cleared before the early returns below, so a freshly deserialized instance is always
        // allowed to assign again.
        _alreadyAssigned = false;
        if (object.ReferenceEquals(target, null))
        {
            return;
        }

        if ((object.ReferenceEquals(assignToComponent, null)) || (object.ReferenceEquals(assignWhatMB, null)))
            return;
        if ((String.IsNullOrEmpty(this.assignToFieldName)) || (String.IsNullOrEmpty(this.assignWhatMethodName)))
            return;

        // The callback checks the flag again when it runs, so if MyAwake has already assigned in
        // the meantime, the queued work does nothing.
        ixreLia.Internal.evriniaManagerMonoBehaviour.StaticQueueEvent(
            (objParam2) =>
            {
                if (_alreadyAssigned == true)
                    return;
                _alreadyAssigned = true;
                AssignDelegate();
            }, null);
    }

    /// <summary>
    /// Finds the public instance member named assignToFieldName and the public instance method
    /// assignWhatMethodName, then builds a delegate of the member's type bound to assignWhatMB and
    /// stores it on assignToComponent. Each missing piece is logged and ends the method without
    /// assigning.
    /// </summary>
    protected void AssignDelegate()
    {
        var assignToMemberInfos = assignToComponent.GetType().GetMember(assignToFieldName,
            BindingFlags.Instance | BindingFlags.Public);
        if (assignToMemberInfos.Length == 0)
        {
            Debug.Log("Delegates assigner. Property/field not found: "+
                assignToComponent.gameObject.GetPath()+">"+
                 assignToComponent.GetType().ToString() + "." +
                assignToFieldName)
                ;
            return;
        }
        // Only the first member returned by GetMember is used.
        var assignToMemberInfo = assignToMemberInfos[0];

        var assignWhatMemberInfo = assignWhatMB.GetType().GetMethod(assignWhatMethodName,
            BindingFlags.Instance | BindingFlags.Public);
        if (assignWhatMemberInfo == null)
        {
            Debug.Log("Delegates assigner. Method not found: " +
                assignWhatMB.gameObject.GetPath()+">"+
                assignWhatMB.GetType().ToString() + "." +
                assignWhatMethodName +"(...);   Assigning to: "+
                assignToComponent.gameObject.GetPath()+">"+
                 assignToComponent.GetType().ToString()+"."+
                assignToFieldName)
                ;
            return;
        }

        if (assignToMemberInfo.MemberType == MemberTypes.Field)
        {
            // The delegate is bound to the assignWhatMB instance, so invoking the field calls the
            // method on that component.
            var del = Delegate.CreateDelegate(((FieldInfo)(assignToMemberInfo)).FieldType, assignWhatMB, assignWhatMemberInfo);
            if (del == null)
            {
                Debug.Log("Delegates assigner. Creating delegate failed: " +
                    assignWhatMB.gameObject.GetPath()+">"+
                    assignWhatMB.GetType().ToString() + "." +
                    assignWhatMethodName + "(...)")
                    ;
                return;
            }
            ((FieldInfo)(assignToMemberInfo)).SetValue(assignToComponent, del);
        }
        else if (assignToMemberInfo.MemberType == MemberTypes.Property)
        {
            var del = Delegate.CreateDelegate(((PropertyInfo)(assignToMemberInfo)).PropertyType, assignWhatMB, assignWhatMemberInfo);
            if (del == null)
            {
                Debug.Log("Delegates assigner. Creating delegate failed: " +
                assignWhatMB.gameObject.GetPath()+ ">" +
                assignWhatMB.GetType().ToString() + "." +
                assignWhatMethodName + "(...)")
                    ;
                return;
            }
            ((PropertyInfo)(assignToMemberInfo)).SetValue(assignToComponent, del, null);
        }
        else
        {
            // Reached when the matched member is neither a field nor a property, for example an
            // event or a method of that name.
            Debug.Log("Delegates assigner. Property/field not found (member is not proeprty or field): " +
            assignToComponent.gameObject.GetPath() + ">" +
             assignToComponent.GetType().ToString() + "." +
            assignToFieldName)
                ;
        }
    }
}

/// <summary>
/// Describes a delegate signature for an inspector drawer. A null returnType means void and null
/// paramTypes means no parameters; for example, [Action(typeof(bool), typeof(int))] describes a
/// method that takes an int and returns bool.
/// </summary>
public class ActionAttribute : PropertyAttribute
{
    public Type returnType = typeof(void);
    public Type[] paramTypes = new Type[] { };

    public ActionAttribute(System.Type returnType = null, params Type[] paramTypes)
    {
        this.returnType = (returnType != null ? returnType : typeof(void));
        this.paramTypes = (paramTypes != null ? paramTypes : new Type[] { });
    }

}
