/*
 * Keeps one table, keyed by ObjectReference, of the local objects exposed to a remote side and of
 * the proxies created for references received from it. Calls arriving through
 * IGenericInvocation.InvokeMethod are routed by MethodType. Async callbacks and progress go to the
 * matching outgoing call or relayed call. Calls on a proxy are passed through to the table that
 * owns that proxy. All other calls are resolved by reflection on the target's interface and
 * invoked on the local object, and the results are wrapped back into carriers. A foreground thread
 * sweeps once a second for proxies that are no longer alive and asks the remote side to dispose
 * them, while the nested GcOrdinator forces collections for released proxies that are still
 * reachable. _managedObjectsLock guards the object table and the keep-alive list, and
 * _asyncCallsLock guards the three async dictionaries. Dispose must be called to stop the sweeping
 * thread, because a foreground thread keeps the process running.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Controls;
using Cynorix.ClrExtension.Common.Exceptions;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.Messages.PassThroughInvocation;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.ClrExtension.Common.ObjectManagement.PassThroughInvocation;
using Cynorix.ClrExtension.Common.ObjectManagement.RemoteProxies;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
  /// <summary>
  /// Serves as the local end of the invocation channel and also as the pass-through relay that
  /// another table uses when it holds a proxy to an object on this table's remote side.
  /// </summary>
  internal class ManagedObjectTable :
    IGenericInvocation,
    IManagedObjectTable,
    IDisposable,
    IPassThroughInvoker
  {
    /// <summary>
    /// Milliseconds the collector thread waits on the stop event between sweeps, so a stop request
    /// is noticed within about one second.
    /// </summary>
    private const int ProxyCollectionSpan = 1000;
    /// <summary>
    /// Short per-instance identifier made from the first group of hex digits of a fresh Guid.
    /// </summary>
    private readonly string _id;
    /// <summary>
    /// Holds both ManagedLocalObject entries, which are reference counted, and ManagedRemoteObject
    /// entries for proxies. It is read and written only under _managedObjectsLock, except for the
    /// Count read in HasObjects.
    /// </summary>
    private readonly Dictionary<ObjectReference, ManagedObject> _managedObjects;
    private readonly object _managedObjectsLock;
    private readonly object _asyncCallsLock = new object();
    private readonly IGenericInvocation _remoteInvocation;
    /// <summary>
    /// Strong references that stop the garbage collector from reclaiming objects until
    /// AllowCollection removes them.
    /// </summary>
    private readonly List<object> _keepAliveObjects;
    private readonly Thread _collectorThread;
    private readonly AutoResetEvent _stopCollectEvent;
    private readonly GcOrdinator _gcOrdinator;
    /// <summary>
    /// Proxies for async calls this side started on the remote side, keyed by their Id, so that
    /// completion and progress messages arriving later can find them.
    /// </summary>
    private readonly Dictionary<Guid, AsyncResultRemoteProxy> _outgoingAsyncCalls;
    /// <summary>
    /// IAsyncResult values returned by local begin methods, keyed by the caller's
    /// AsyncResultReference. Cancel reads an entry, and End reads and removes it.
    /// </summary>
    private readonly Dictionary<Guid, IAsyncResult> _incomingAsyncCalls;
    /// <summary>
    /// For async calls this table only relays, maps the AsyncResultReference to the invocation
    /// channel that callbacks, progress and cancel requests must be forwarded to.
    /// </summary>
    private readonly Dictionary<Guid, IGenericInvocation> _passThroughAsyncCalls;

    public ManagedObjectTable(IGenericInvocation remoteInvocation)
    {
      this._id = GetShortId(Guid.NewGuid());
      var msg = string.Format(CultureInfo.InvariantCulture, "New instance created in {0} CLR{1} with type defined in {2}.", AppDomain.CurrentDomain.FriendlyName, Environment.Version.Major, this.GetType().Assembly.GetName().Name);
      this.TraceMot(msg);
      this._remoteInvocation = remoteInvocation;
      // Key equality is decided by ObjectReferenceEqualityComparer rather than by
      // ObjectReference's default equality.
      this._managedObjects = new Dictionary<ObjectReference, ManagedObject>(new ObjectReferenceEqualityComparer());
      this._keepAliveObjects = new List<object>();
      this._managedObjectsLock = new object();
      this._gcOrdinator = new GcOrdinator();
      this._outgoingAsyncCalls = new Dictionary<Guid, AsyncResultRemoteProxy>();
      this._incomingAsyncCalls = new Dictionary<Guid, IAsyncResult>();
      this._passThroughAsyncCalls = new Dictionary<Guid, IGenericInvocation>();
      this._stopCollectEvent = new AutoResetEvent(false);
      // Not a background thread, so it keeps the process alive until Dispose signals it. The UI
      // culture is copied from the creating thread so that culture-dependent text formatted on the
      // collector matches the creator.
      this._collectorThread = new Thread(this.CollectUnreferencedProxies) { IsBackground = false, Priority = ThreadPriority.BelowNormal, Name = "Proxy Garbage Collector", CurrentUICulture = Thread.CurrentThread.CurrentUICulture };
      this._collectorThread.Start();
    }

    [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode", Justification = "The source code is shared in other projects, and this property is used in other projects.")]
    public bool HasObjects
    {
      get
      {
        // Counts local objects and proxies together.
        return this._managedObjects.Count > 0;
      }
    }

    public IGenericInvocation LocalInvocation
    {
      // Returns the table itself, so callers reach local objects through its IGenericInvocation
      // implementation.
      get { return this; }
    }

    void IGenericInvocation.InvokeDispose(ObjectReference target)
    {
      // Must run before RemoveObject, because it looks the target up in the table to find a proxy
      // whose owning table should forward the dispose.
      this.ShortCutInvokeDispose(target);
      this.RemoveObject(target);
    }

    InvokeResult IGenericInvocation.InvokeMethod(ObjectReference target, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
    {
      // see if this is a remote async callback
      if (method.MethodType == MethodType.AsyncCallback)
      {
        // Callback and progress messages carry an async call Guid as the target Id, not a managed
        // object, so they are handled before the table lookup.
        return this.InvokeAsyncCallback(target);
      }

      if (method.MethodType == MethodType.ProgressNews)
      {
        return this.InvokeAsyncProgress(target, parameterCarriers);
      }

      ManagedObject managedObject;
      // Only the lookup happens under the lock, and the invocation below runs unlocked so that a
      // reentrant call from the invoked code cannot block on the same lock.
      lock (this._managedObjectsLock)
      {
        if (this._managedObjects.ContainsKey(target))
        {
          managedObject = this._managedObjects[target];
        }
        else
        {
          // if Dispose was requested but the object is no longer alive then pretend we have disposed it.
          if (method.MethodType == MethodType.Dispose) { return new InvokeResult(); }
          // Builds the member name as Interface.Name when an interface is given, so the error
          // names the exact member that could not reach its target.
          var type = TypeParser.GetType(target.ImplementedInterface);
          var member = string.IsNullOrEmpty(method.Interface) ? method.Name : method.Interface + "." + method.Name;
          throw new RemoteCallException(string.Format(CultureInfo.InvariantCulture, "Invoke method {0} lost target {1}[{2}].", member, type.FullName, target.Id));
        }
      }

      // see if we have a ShortCutInvocation Channel
      if (method.MethodType != MethodType.Dispose && method.MethodType != MethodType.Event)
      {
        // When the target is a proxy, the call is relayed to the proxy's owning table instead of
        // being invoked by reflection here. Dispose and Event are excluded, because InvokeDispose
        // handles dispose and InvokeEvent raises events on the proxy itself.
        var remoteProxy = managedObject.GetObject() as RemoteProxyBase;
        if (remoteProxy != null)
        {
          return this.ShortCutInvokeMethod(remoteProxy, method, parameterCarriers);
        }
      }

      // Local invocation
      var convertedParameters = new List<object>();
      // Null carriers stay null. References resolve to the registered object or to a new proxy,
      // and callback proxies are turned into delegates so that reflection receives a
      // delegate-typed argument. All other carriers are deserialized.
      if (parameterCarriers != null)
      {
        foreach (var carrier in parameterCarriers)
        {
          if (carrier == null)
          {
            convertedParameters.Add(null);
          }
          else if (carrier.IsObjectReference)
          {
            var o = this.GetOrAddRemoteObject(carrier.ResolveObjectReference());
            var proxyBase = o as CallbackProxyBase;
            convertedParameters.Add(proxyBase != null ? proxyBase.CreateDelegate() : o);
          }
          else
          {
            convertedParameters.Add(ParameterCarrier.Resolve(carrier));
          }
        }
      }

      // A MethodType without a case below, for example Dispose on a registered object, leaves the
      // result null.
      InvokeResult result = null;
      switch (method.MethodType)
      {
        case MethodType.SynchroneousMethod:
          result = InvokeSynchroneousMethod(managedObject, method, convertedParameters.ToArray());
          break;
        case MethodType.PropertyGet:
          result = InvokePropertyGet(managedObject, method);
          break;
        case MethodType.PropertySet:
          // A property setter takes exactly one value, so any other count is rejected before
          // reflection is attempted.
          if (convertedParameters.Count != 1)
          {
            throw new ArgumentException("For MethodReferences of type PropertySet exactly 1 parameter must be passed in.", "parameterCarriers");
          }
          result = InvokePropertySet(managedObject, method, convertedParameters[0]);
          break;
        case MethodType.Event:
          result = InvokeEvent(managedObject, method, convertedParameters.ToArray());
          break;
        case MethodType.AsyncBegin:
          result = InvokeAsyncBeginMethod(managedObject, method, convertedParameters.ToArray());
          break;
        case MethodType.AsyncEnd:
          result = InvokeAsyncEndMethod(managedObject, method);
          break;
        case MethodType.AsyncCancel:
          result = InvokeAsyncCancelMethod(managedObject, method);
          break;
        case MethodType.Delegate:
          result = InvokeDelegate(managedObject, convertedParameters.ToArray());
          break;
      }

      return result;
    }

    private InvokeResult InvokeAsyncCancelMethod(ManagedObject targetObject, MethodReference method)
    {
      // A relayed async call is cancelled on the side that started it, using the same
      // MethodReference.
      IGenericInvocation passThroughInvoker = null;
      lock (this._asyncCallsLock)
      {
        if (this._passThroughAsyncCalls.ContainsKey(method.AsyncResultReference))
        {
          passThroughInvoker = this._passThroughAsyncCalls[method.AsyncResultReference];
        }
      }

      if (passThroughInvoker != null)
      {
        return passThroughInvoker.InvokeMethod(targetObject.Reference, method, null);
      }

      IAsyncResult asyncResult = null;
      lock (this._asyncCallsLock)
      {
        if (this._incomingAsyncCalls.ContainsKey(method.AsyncResultReference))
        {
          asyncResult = this._incomingAsyncCalls[method.AsyncResultReference];
        }
      }

      // Calls the cancel method with the stored IAsyncResult, or with null if none was recorded.
      // The entry is kept so that a later End call still finds it.
      return this.InvokeSynchroneousMethod(targetObject, method, new[] { asyncResult });
    }

    private InvokeResult InvokeAsyncProgress(ObjectReference reference, IEnumerable<ParameterCarrier> parameterCarriers)
    {
      // Here reference.Id is the async call Guid, not an object id.
      IGenericInvocation passThroughInvoker = null;
      lock (this._asyncCallsLock)
      {
        if (this._passThroughAsyncCalls.ContainsKey(reference.Id))
        {
          passThroughInvoker = this._passThroughAsyncCalls[reference.Id];
        }
      }

      if (passThroughInvoker != null)
      {
        return passThroughInvoker.InvokeMethod(reference, new MethodReference(MethodType.ProgressNews), parameterCarriers);
      }

      AsyncResultRemoteProxy remoteProxy = null;
      lock (this._asyncCallsLock)
      {
        if (this._outgoingAsyncCalls.ContainsKey(reference.Id))
        {
          remoteProxy = this._outgoingAsyncCalls[reference.Id];
        }
      }

      if (remoteProxy != null)
      {
        // Only the first carrier is used, and it is forwarded only when it resolves to a
        // ProgressInfo; any other value is dropped and an empty result is still returned.
        var parameterCarrier = parameterCarriers.FirstOrDefault();
        if (parameterCarrier != null)
        {
          var progressInfo = ParameterCarrier.Resolve(parameterCarrier) as ProgressInfo;
          if (progressInfo != null)
          {
            remoteProxy.ReportProgress(progressInfo);
          }
        }
      }

      return new InvokeResult();
    }

    private InvokeResult InvokeAsyncEndMethod(ManagedObject targetObject, MethodReference method)
    {
      IAsyncResult asyncResult = null;
      // Removing the entry means each begin can be ended once, and a second End call passes null
      // to the end method.
      lock (this._asyncCallsLock)
      {
        if (this._incomingAsyncCalls.ContainsKey(method.AsyncResultReference))
        {
          asyncResult = this._incomingAsyncCalls[method.AsyncResultReference];
          this._incomingAsyncCalls.Remove(method.AsyncResultReference);
        }
      }

      return this.InvokeSynchroneousMethod(targetObject, method, new[] { asyncResult });
    }

    private InvokeResult InvokeAsyncCallback(ObjectReference reference)
    {
      IGenericInvocation passThroughInvoker = null;
      lock (this._asyncCallsLock)
      {
        if (this._passThroughAsyncCalls.ContainsKey(reference.Id))
        {
          passThroughInvoker = this._passThroughAsyncCalls[reference.Id];
        }
      }

      if (passThroughInvoker != null)
      {
        return passThroughInvoker.InvokeMethod(reference, new MethodReference(MethodType.AsyncCallback), null);
      }

      AsyncResultRemoteProxy remoteProxy = null;
      // The outgoing entry is removed before SetCompleted, so any later progress message for the
      // same Guid finds no proxy and is ignored.
      lock (this._asyncCallsLock)
      {
        var guid = reference.Id;
        if (this._outgoingAsyncCalls.ContainsKey(guid))
        {
          remoteProxy = this._outgoingAsyncCalls[guid];
          this._outgoingAsyncCalls.Remove(guid);
        }
      }

      if (remoteProxy == null) { throw new ArgumentException("Invalid guid used in remote async callback."); }

      remoteProxy.SetCompleted(true);

      return new InvokeResult();
    }

    public ObjectReference AddLocalObject<TInterface>(TInterface localObject)
    {
      // Only reference types are checked for null, since a value type argument cannot be null.
      if (typeof(TInterface).IsValueType == false && localObject == null) { throw new ArgumentNullException("localObject"); }
      return this.AddLocalObject(localObject, typeof(TInterface)).Reference;
    }

    public void AddLocalObject(object localObject, ObjectReference objectReference)
    {
      // Registers an object under a reference the caller supplies. Adding the same object again
      // increments its count, while any other object or proxy already stored under that reference
      // causes an exception.
      lock (this._managedObjectsLock)
      {
        if (this._managedObjects.ContainsKey(objectReference))
        {
          var existingManagedLocalObject = this._managedObjects[objectReference] as ManagedLocalObject;
          if (existingManagedLocalObject != null && existingManagedLocalObject.GetObject() == localObject)
          {
            existingManagedLocalObject.IncreaseReferenceCount();
          }
          else
          {
            throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Could not add the specified local object, another managed object was already registered with same reference: {0}", objectReference));
          }
        }
        else
        {
          var managedLocalObject = new ManagedLocalObject(localObject, objectReference);
          this._managedObjects.Add(managedLocalObject.Reference, managedLocalObject);
        }
      }
    }

    public TInterface GetObject<TInterface>(ObjectReference objectReference)
    {
      // Returns default(TInterface) both for an unknown reference and for an object that is not a
      // TInterface, so callers cannot tell these two cases apart.
      lock (this._managedObjectsLock)
      {
        if (!this._managedObjects.ContainsKey(objectReference))
        {
          return default(TInterface);
        }

        var return_value = this._managedObjects[objectReference].GetObject();
        return return_value is TInterface ? (TInterface)return_value : default(TInterface);
      }
    }

    public ReadOnlyCollection<ManagedObject> GetAllObjects()
    {
      lock (this._managedObjectsLock)
      {
        // Returns a copied list, so callers can enumerate it without holding the lock while the
        // table changes.
        return new ReadOnlyCollection<ManagedObject>(this._managedObjects.Values.ToList());
      }
    }

    public void KeepAlive(object o)
    {
      lock (this._managedObjectsLock)
      {
        // Uses List.Contains, which compares with Equals, so an object that is equal to one
        // already held is not added twice.
        if (!this._keepAliveObjects.Contains(o)) { this._keepAliveObjects.Add(o); }
      }
    }

    public void AllowCollection(object o)
    {
      lock (this._managedObjectsLock)
      {
        if (this._keepAliveObjects.Contains(o)) { this._keepAliveObjects.Remove(o); }
      }
    }

    public void AddAsyncCall(AsyncResultRemoteProxy asyncCall)
    {
      lock (this._asyncCallsLock)
      {
        // Dictionary.Add throws if an entry with the same Id is already registered.
        this._outgoingAsyncCalls.Add(asyncCall.Id, asyncCall);
      }
    }

    public void RemoveAsyncCall(AsyncResultRemoteProxy asyncCall)
    {
      lock (this._asyncCallsLock)
      {
        this._outgoingAsyncCalls.Remove(asyncCall.Id);
      }
    }

    public object GetOrAddRemoteObject(ObjectReference reference)
    {
      object return_value;
      // A reference that names a local object resolves to that local object itself. An entry whose
      // GetObject returns null is dropped and replaced with a fresh proxy.
      lock (this._managedObjectsLock)
      {
        if (this._managedObjects.ContainsKey(reference))
        {
          var o = this._managedObjects[reference].GetObject();
          if (o != null) { return o; }
          this._managedObjects.Remove(reference);
        }

        // The proxy is created while the lock is held, so two threads resolving the same reference
        // cannot create two proxies for it.
        return_value = RemoteProxyFactory.CreateRemoteProxy(reference, this, this._remoteInvocation);
        var managedRemoteObject = new ManagedRemoteObject(reference, return_value);
        this._managedObjects.Add(managedRemoteObject.Reference, managedRemoteObject);
      }

      return return_value;
    }

    /// <summary>
    /// Removes a managed object with the specified reference.
    /// </summary>
    /// <param name="reference"></param>
    [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods")]
    public void RemoveObject(ObjectReference reference)
    {
      // Proxies are removed at once, and local objects are removed only when their count drops to
      // zero. An unknown reference does nothing.
      ManagedObject objectToRemove = null;

      lock (this._managedObjectsLock)
      {
        if (this._managedObjects.ContainsKey(reference))
        {
          objectToRemove = this._managedObjects[reference];

          var managedLocalObject = objectToRemove as ManagedLocalObject;
          if (managedLocalObject != null)
          {
            // decrement the reference count for managed local object
            // could have a reference count greater that zero even if the object is found the list.
            // this can happen if the object was added a number of times.
            if (managedLocalObject.DecreaseReferenceCount() > 0)
            {
              // Returning here skips Release, so the object stays registered and reachable under
              // the same reference.
              return;
            }
          }

          // remove the object or the proxy from the list
          this._managedObjects.Remove(reference);
        }
      }


      WeakReference wref;
      // Release runs outside the lock. When it hands back a weak reference, the object is left to
      // the GcOrdinator, which forces collections until that object is gone.
      if (objectToRemove != null && objectToRemove.Release(out wref))
      {
        // register the proxy object for slow GC
        this._gcOrdinator.RegisterObjectToCollect(wref);
      }
    }

    public ParameterCarrier WrapArgument<TArgumentType>(TArgumentType argument)
    {
      ParameterCarrier return_value = null;
      // A null reference-type argument becomes a null carrier rather than a registration.
      if (typeof(TArgumentType).IsValueType == false && argument == null) { return null; }
      // Interfaces and delegates are passed by reference: the value is registered as a local
      // object, or its existing entry's count is raised, and only the reference crosses.
      // Everything else is serialized by ParameterCarrier.Create.
      if (typeof(TArgumentType).IsInterface || typeof(Delegate).IsAssignableFrom(typeof(TArgumentType)))
      {
        var reference = this.AddLocalObject(argument);
        return_value = new ParameterCarrier(reference);
      }
      else
      {
        return_value = ParameterCarrier.Create(argument);
      }

      return return_value;
    }

    public void Dispose()
    {
      // Raising the priority helps the collector thread wake and finish any sweep in progress
      // promptly.
      this._collectorThread.Priority = ThreadPriority.Normal;
      this.TraceMot("Siganl CollectUnreferencedProxies thread to stop.");
      this._stopCollectEvent.Set();
      // Join waits for a sweep that may be calling InvokeDispose on the remote side. The event is
      // closed only after the thread has exited, so the thread never waits on a closed handle.
      this._collectorThread.Join();
      this.TraceMot("After CollectUnreferencedProxies thread stoped.");
      this._stopCollectEvent.Close();

      lock (this._managedObjectsLock)
      {
        // Entries are dropped without notifying the remote side. The async dictionaries and
        // keep-alive list are left as they are.
        this._managedObjects.Clear();
      }

      this.TraceMot("Disposed.");
    }

    #region Private methods

    /// <summary>
    /// Matches a method by name and by exact parameter types, stripping by-ref on both sides so
    /// that ref int matches a reference type named for Int32&amp;. A null ParameterTypes list
    /// matches only parameterless overloads. For example, a method Foo(int, string) matches a
    /// reference to Foo with types Int32 and String, but not a reference to Foo with Int32 only.
    /// </summary>
    private static bool MethodMemberFilter(MemberInfo memberInfo, object filterCriteria)
    {
      var methodReference = filterCriteria as MethodReference;
      if (methodReference == null)
      {
        throw new ArgumentException("Invalid filter criteria.", "filterCriteria");
      }

      if (memberInfo.Name == methodReference.Name)
      {
        // Checked for the right parameters
        var method = memberInfo as MethodInfo;
        if (method != null)
        {
          var parameters = method.GetParameters();
          if (methodReference.ParameterTypes == null)
          {
            if (parameters.Length == 0) { return true; }
          }
          else
          {
            if (parameters.Length == methodReference.ParameterTypes.Count)
            {
              for (var i = 0; i < parameters.Length; ++i)
              {
                var type = TypeParser.GetType(methodReference.ParameterTypes[i]);
                if (type.HasElementType && type.IsByRef)
                {
                  type = type.GetElementType();
                }

                var paramType = parameters[i].ParameterType;
                if (paramType.HasElementType && paramType.IsByRef)
                {
                  paramType = paramType.GetElementType();
                }

                if (paramType != type) { return false; }
              }

              return true;
            }
          }
        }
      }

      return false;
    }

    private static bool PropertyMemberFilter(MemberInfo memberInfo, object filterCriteria)
    {
      // Matches a property by name only. Callers accept only a single match, so duplicate names
      // across inherited interfaces pick whichever interface is searched first.
      var methodReference = filterCriteria as MethodReference;
      if (methodReference == null)
      {
        throw new ArgumentException("Invalid filter criteria.", "filterCriteria");
      }

      if (memberInfo.Name == methodReference.Name)
      {
        return true;
      }

      return false;
    }

    private static InvokeResult CreateInvokeResult(Exception exception)
    {
      return new InvokeResult(ExceptionInfo.Create(exception));
    }

    private static InvokeResult InvokeEvent(ManagedObject target, MethodReference method, object[] parameters)
    {
      // Events are raised only on proxies. For a local object target, nothing happens and an empty
      // result is returned.
      var remoteProxy = target.GetObject() as RemoteProxyBase;
      if (remoteProxy != null)
      {
        remoteProxy.RaiseEvent(method.Name, parameters);
      }

      return new InvokeResult();
    }

    private static MemberInfo[] FindInterfaceMembers(Type interfaceType, MemberTypes memberType, BindingFlags bindingAttr, MemberFilter filter, object filterCriteria)
    {
      // FindMembers on an interface type does not include members declared in the interfaces it
      // extends. The search therefore recurses through base interfaces depth first, and the first
      // interface with any match wins.
      var members = interfaceType.FindMembers(memberType, bindingAttr, filter, filterCriteria);
      {
        if (members.Length > 0) { return members; }
      }

      foreach (var inheritedInterfaceType in interfaceType.GetInterfaces())
      {
        members = FindInterfaceMembers(inheritedInterfaceType, memberType, bindingAttr, filter, filterCriteria);
        if (members.Length > 0) { return members; }
      }

      return new MemberInfo[0];
    }

    /// <summary>
    /// Any exception from wiring events is returned to the caller inside the InvokeResult rather
    /// than thrown.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "We have return any exception information to the remote invoker.")]
    private InvokeResult ConnectRemoteEvents(ManagedLocalObject target)
    {
      try
      {
        target.ConnectEvents(this._remoteInvocation);
        return new InvokeResult();
      }
      catch (Exception e)
      {
        return CreateInvokeResult(e);
      }
    }

    private static string GetShortId(Guid id)
    {
      // For a Guid written in D format as 12345678-aaaa-bbbb-cccc-dddddddddddd, this returns
      // 12345678.
      return id.ToString("D").Substring(0, 8);
    }

    private void TraceMot(string log)
    {
    }

    private ManagedObject AddLocalObject(object localObject, Type interfaceType)
    {
      ManagedObject managedObject;
      lock (this._managedObjectsLock)
      {
        // If the localObject is a remote proxy then return the actual object this proxy is a proxy for
        var remoteProxy = localObject as RemoteProxyBase;
        // Passing back a proxy returns the existing entry for its reference without changing its
        // count, so the remote side gets back its own reference. A proxy whose reference is not in
        // the table falls through and is registered as a local object.
        if (remoteProxy != null)
        {
          if (this._managedObjects.TryGetValue(remoteProxy.ObjectReference, out managedObject))
          {
            return managedObject;
          }
        }

        // look through the ManagedObjects list first to see if this object has already been added
        foreach (var kvp in this._managedObjects)
        {
          // Linear scan for the same instance. The interface must match, compared through
          // Type.GetType on the stored interface name, unless either side has no interface, in
          // which case any entry for the instance matches and its count is raised.
          var mlo = kvp.Value as ManagedLocalObject;
          if (mlo != null && mlo.LocalObject == localObject)
          {
            bool found;
            if (interfaceType != null && mlo.Reference.ImplementedInterface != null)
            {
              found = Type.GetType(mlo.Reference.ImplementedInterface) == interfaceType;
            }
            else
            {
              found = true;
            }

            if (found)
            {
              mlo.IncreaseReferenceCount();
              return mlo;
            }
          }
        }

        // Only reached when no matching entry exists. The new entry builds its own reference from
        // the object and the interface.
        managedObject = new ManagedLocalObject(localObject, interfaceType);
        this._managedObjects.Add(managedObject.Reference, managedObject);
      }

      return managedObject;
    }

    private InvokeResult CreateInvokeResult(object returnValue, Type returnType, ParameterInfo[] parameterInfos, object[] parameterValues)
    {
      // The return value is converted using its declared type. Only by-ref parameters are added
      // after it, in declaration order, and the list stays null when there are none. For example,
      // (int a, out string b, ref int c) yields carriers for b and then c.
      var returnCarrier = this.CreateParameterCarrier(returnValue, returnType);

      List<ParameterCarrier> byRefParameterCarriers = null;
      if (parameterInfos != null && parameterValues != null)
      {
        for (var i = 0; i < parameterInfos.Length; ++i)
        {
          var pi = parameterInfos[i];
          if (pi.ParameterType.IsByRef && pi.ParameterType.HasElementType)
          {
            if (byRefParameterCarriers == null) { byRefParameterCarriers = new List<ParameterCarrier>(); }
            var parameterCarrier = this.CreateParameterCarrier(parameterValues[i], pi.ParameterType.GetElementType());
            byRefParameterCarriers.Add(parameterCarrier);
          }
        }
      }

      return new InvokeResult(returnCarrier, byRefParameterCarriers);
    }

    private ParameterCarrier CreateParameterCarrier(object parameterValue, Type parameterType)
    {
      ParameterCarrier carrier = null;
      // A null value gives a null carrier. The declared type is checked before the runtime type,
      // so an interface-typed value that is also a control is registered under its declared
      // interface.
      if (parameterValue != null)
      {
        if (parameterType.IsInterface)
        {
          var reference = this.AddLocalObject(parameterValue, parameterType).Reference;
          carrier = new ParameterCarrier(reference);
        }
        else if (parameterType.IsGenericType && parameterType.GetGenericTypeDefinition() == typeof(KeyValuePair<,>))
        {
          // KeyValuePair is split into key and value, and each is converted recursively. An
          // interface-typed key or value is therefore sent by reference rather than serialized.
          var kvpc = new KeyValuePairCarrier();
          kvpc.KeyValuePairType = parameterType.AssemblyQualifiedName;
          var keyProp = parameterType.GetProperty("Key");
          var keyValue = keyProp.GetGetMethod().Invoke(parameterValue, null);
          kvpc.Key = this.CreateParameterCarrier(keyValue, keyProp.PropertyType);
          var valueProp = parameterType.GetProperty("Value");
          var valueValue = valueProp.GetGetMethod().Invoke(parameterValue, null);
          kvpc.Value = this.CreateParameterCarrier(valueValue, valueProp.PropertyType);
          carrier = ParameterCarrier.Create(kvpc);
        }
        else if (parameterValue is System.Windows.Forms.Control || parameterValue is System.Windows.UIElement)
        {
          // Windows Forms controls and WPF elements are sent by reference under the IUiControl
          // interface.
          var reference = this.AddLocalObject(parameterValue, typeof(IUiControl)).Reference;
          carrier = new ParameterCarrier(reference);
        }
        else
        {
          carrier = ParameterCarrier.Create(parameterValue);
        }
      }

      return carrier;
    }

    /// <summary>
    /// AsyncCallback and ProgressCallback parameters are replaced by the interceptor's versions,
    /// which report back to the remote side under the caller's AsyncResultReference. Each parameter
    /// position is matched against ParameterTypes by its index, so the two lists must have the same
    /// length.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Right")]
    private InvokeResult InvokeAsyncBeginMethod(ManagedObject target, MethodReference method, object[] parameters)
    {
      var asyncCallbackInterceptor = new AsyncCallbackInterceptor(this, this._remoteInvocation, method.AsyncResultReference);

      for (var i = 0; i < method.ParameterTypes.Count; ++i)
      {
        var type = TypeParser.GetType(method.ParameterTypes[i]);
        if (type == typeof(AsyncCallback))
        {
          parameters[i] = asyncCallbackInterceptor.GetAsyncCallback();
        }

        if (type == typeof(ProgressCallback))
        {
          parameters[i] = asyncCallbackInterceptor.GetProgressCallback();
        }

        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(ProgressCallback<>))
        {
          // For the generic ProgressCallback<T>, the interceptor is given T so that it can build a
          // callback of the matching type.
          parameters[i] = asyncCallbackInterceptor.GetProgressCallback(type.GetGenericArguments()[0]);
        }
      }

      var members = FindInterfaceMembers(string.IsNullOrEmpty(method.Interface) ? TypeParser.GetType(target.Reference.ImplementedInterface) : TypeParser.GetType(method.Interface), MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public, MethodMemberFilter, method);
      if (members.Length == 1 && members[0] is MethodInfo)
      {
        var info = (MethodInfo)members[0];
        object targetObject = target.GetObject();
        try
        {
          var asyncResult = info.Invoke(targetObject, parameters) as IAsyncResult;
          if (asyncResult == null)
          {
            // A begin method that returns no IAsyncResult cannot be ended or cancelled, so it is
            // reported as an error result.
            return CreateInvokeResult(new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The call to the asynchronous begin method {0} returned NULL.", info.Name)));
          }

          lock (this._asyncCallsLock)
          {
            // The IAsyncResult is stored only after a successful begin, so that
            // InvokeAsyncEndMethod and InvokeAsyncCancelMethod can find it.
            this._incomingAsyncCalls.Add(method.AsyncResultReference, asyncResult);
          }
        }
        catch (Exception e)
        {
          // Every exception is turned into an error result, including those thrown outside the
          // invoked method. A TargetInvocationException is unwrapped so the caller sees the
          // method's own exception.
          return CreateInvokeResult(e.InnerException ?? e);
        }
      }
      else
      {
        throw new InvalidOperationException("The method to be invoked could not be found.");
      }

      return new InvokeResult();
    }

    private InvokeResult InvokePropertyGet(ManagedObject target, MethodReference method)
    {
      {
        // The property type is taken from the interface named in the method reference, or from the
        // target's own interface when none is given. Only a TargetInvocationException is turned
        // into an error result; other reflection failures propagate.
        var members = FindInterfaceMembers(string.IsNullOrEmpty(method.Interface) ? TypeParser.GetType(target.Reference.ImplementedInterface) : TypeParser.GetType(method.Interface), MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public, PropertyMemberFilter, method);
        if (members.Length == 1 && members[0] is PropertyInfo)
        {
          var info = (PropertyInfo)members[0];
          var returnType = info.PropertyType;
          var getMethod = info.GetGetMethod();
          var targetObject = target.GetObject();
          object returnValue = null;
          Exception exception = null;
          try
          {
            returnValue = getMethod.Invoke(targetObject, null);
          }
          catch (TargetInvocationException e)
          {
            exception = e.InnerException ?? e;
          }

          return exception != null ? CreateInvokeResult(exception) : this.CreateInvokeResult(returnValue, returnType, null, null);
        }
      }

      throw new InvalidOperationException("The property to be invoked could not be found.");
    }

    private InvokeResult InvokePropertySet(ManagedObject target, MethodReference method, object value)
    {
      {
        var members = FindInterfaceMembers(string.IsNullOrEmpty(method.Interface) ? TypeParser.GetType(target.Reference.ImplementedInterface) : TypeParser.GetType(method.Interface), MemberTypes.Property, BindingFlags.Instance | BindingFlags.Public, PropertyMemberFilter, method);
        if (members.Length == 1 && members[0] is PropertyInfo)
        {
          var info = (PropertyInfo)members[0];
          var returnType = info.PropertyType;
          var setMethod = info.GetSetMethod();
          var targetObject = target.GetObject();
          object returnValue = null;
          Exception exception = null;
          try
          {
            // A setter returns no value, so the result carries a null return carrier.
            returnValue = setMethod.Invoke(targetObject, new[] { value });
          }
          catch (TargetInvocationException e)
          {
            exception = e.InnerException ?? e;
          }

          return exception != null ? CreateInvokeResult(exception) : this.CreateInvokeResult(returnValue, returnType, null, null);
        }
      }

      throw new InvalidOperationException("The method to be invoked could not be found.");
    }

    private InvokeResult InvokeSynchroneousMethod(ManagedObject target, MethodReference method, object[] parameters)
    {
      // Targets here are local objects, since calls on proxies were diverted earlier in
      // InvokeMethod.
      var localObject = (ManagedLocalObject)target;

      // Names starting with # are reserved for the two built-in operations below and are checked
      // before any reflection lookup.
      const string GetControlSizeMethodName = "#GetControlSize";
      if (method.Name.Equals(GetControlSizeMethodName, StringComparison.Ordinal))
      {
        return this.InvokeGetControlSizeMethod(target);
      }

      const string ConnectRemoteEventsMethodName = "#ConnectRemoteEvents";
      if (method.Name.Equals(ConnectRemoteEventsMethodName, StringComparison.Ordinal))
      {
        return this.ConnectRemoteEvents(localObject);
      }

      var type = string.IsNullOrEmpty(method.Interface) ? TypeParser.GetType(target.Reference.ImplementedInterface) : TypeParser.GetType(method.Interface);
      var members = FindInterfaceMembers(type, MemberTypes.Method, BindingFlags.Instance | BindingFlags.Public, MethodMemberFilter, method);
      if (members.Length == 1 && members[0] is MethodInfo)
      {
        var info = (MethodInfo)members[0];
        var returnType = info.ReturnType;
        var targetObject = target.GetObject();
        object returnValue = null;
        Exception exception = null;
        try
        {
          // Invoke writes by-ref results back into parameters, and that array is read again by
          // CreateInvokeResult to return the out and ref values.
          returnValue = info.Invoke(targetObject, parameters);
        }
        catch (TargetInvocationException e)
        {
          exception = e.InnerException ?? e;
        }

        return exception != null ? CreateInvokeResult(exception) : this.CreateInvokeResult(returnValue, returnType, info.GetParameters(), parameters);
      }

      throw new InvalidOperationException("The method to be invoked could not be found.");
    }

    /// <summary>
    /// Returns a Size for a Windows Forms control or a WPF element. Size.Empty is returned for
    /// other objects, and for elements whose size cannot be determined.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
    private InvokeResult InvokeGetControlSizeMethod(ManagedObject target)
    {
      Size size = Size.Empty;
      var obj = target.GetObject();
      if (obj != null)
      {
        var control = obj as System.Windows.Forms.Control;
        if (control != null)
        {
          // PreferredSize is used only when both dimensions are positive; otherwise the control's
          // current Size is returned, which may be zero.
          if (control.PreferredSize.Height > 0 && control.PreferredSize.Width > 0)
          {
            size = control.PreferredSize;
          }
          else
          {
            size = control.Size;
          }
        }
        else if (obj is System.Windows.UIElement)
        {
          System.Windows.UIElement element = (System.Windows.UIElement)obj;
          // Measuring with infinite space yields the element's natural DesiredSize. Its double
          // values are truncated, so a width of 120.7 becomes 120.
          element.Measure(new System.Windows.Size(double.PositiveInfinity, double.PositiveInfinity));
          if (element.DesiredSize.Height > 0 && element.DesiredSize.Width > 0)
          {
            System.Windows.Size wsize = element.DesiredSize;
            size = new Size((int)wsize.Width, (int)wsize.Height);
          }
          else if (element is UserControl)
          {
            UserControl uc = (UserControl)element;
            // Falls back to the explicit Width and Height of a UserControl only when both are set
            // (not NaN) and positive.
            if (!double.IsNaN(uc.Width) && !double.IsNaN(uc.Height) && uc.Width > 0 && uc.Height > 0)
            {
                size = new Size((int)uc.Width, (int)uc.Height);
            }
          }
        }
      }

      return this.CreateInvokeResult(size, typeof(Size), null, null);
    }

    private InvokeResult ShortCutInvokeMethod(RemoteProxyBase remoteProxy, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers)
    {
      // The proxy's own table sends the call on its remote channel. This table's remote invocation
      // is passed in as the callback channel, so that async callbacks for relayed calls find their
      // way back here.
      var passThroughInvoker = remoteProxy.ManagedObjectTable as IPassThroughInvoker;
      if (passThroughInvoker == null)
      {
        throw new RemoteCallException("RemoteInvocation does not implement IPassThroughInvoker");
      }

      var passThroughResult = passThroughInvoker.PassThroughInvoke(remoteProxy.ObjectReference, method, parameterCarriers, this._remoteInvocation);
      // The pass-through result is processed with this table before its InvokeResult is returned.
      new PassThroughResultHandler(this).Hanlde(passThroughResult);
      return passThroughResult.Result;
    }

    private void ShortCutInvokeDispose(ObjectReference target)
    {
      ManagedObject manageObject;
      lock (this._managedObjectsLock)
      {
        // An unknown target does nothing. The lookup is locked, but the remote dispose call below
        // runs unlocked.
        if (!this._managedObjects.TryGetValue(target, out manageObject))
        {
          return;
        }
      }

      var remoteProxy = manageObject.GetObject() as RemoteProxyBase;
      if (remoteProxy != null)
      {
        var passThroughInvoker = remoteProxy.ManagedObjectTable as IPassThroughInvoker;
        if (passThroughInvoker == null)
        {
          throw new RemoteCallException("RemoteInvocation does not implement IPassThroughInvoker");
        }

        passThroughInvoker.PassThroughDispose(remoteProxy.ObjectReference);
      }
    }

    private InvokeResult InvokeDelegate(ManagedObject target, object[] parameters)
    {
      if (target == null) { throw new ArgumentNullException("target"); }
      var d = target.GetObject() as Delegate;
      if (d == null) { throw new ArgumentException("Target must be a delegate.", "target"); }

      object returnValue = null;
      Exception exception = null;
      try
      {
        // DynamicInvoke writes by-ref results back into parameters, which are then returned as
        // carriers by CreateInvokeResult.
        returnValue = d.DynamicInvoke(parameters);
      }
      catch (TargetInvocationException e)
      {
        exception = e.InnerException ?? e;
      }

      return exception != null ? CreateInvokeResult(exception) : this.CreateInvokeResult(returnValue, d.Method.ReturnType, d.Method.GetParameters(), parameters);
    }

    private void CollectUnreferencedProxies()
    {
      this.TraceMot("New CollectUnreferencedProxies thread started.");
      // WaitOne returns true when Dispose sets the stop event, which ends the loop. On a timeout
      // it returns false and a sweep runs.
      while (!this._stopCollectEvent.WaitOne(ProxyCollectionSpan /* timeout */, true))
      {
        this.DeleteUnreferencedProxies(this.GetUnreferencedProxies());
      }

      this.TraceMot("CollectUnreferencedProxies thread stopped.");
    }

    private IEnumerable<ManagedObject> GetUnreferencedProxies()
    {
      lock (this._managedObjectsLock)
      {
        // get all proxies first to avoid deadlock
        return this._managedObjects.Values.Where(it => it is ManagedRemoteObject).ToList();
      }
    }

    private void DeleteUnreferencedProxies(IEnumerable<ManagedObject> unreferencedProxies)
    {
      // The explicit cast in the loop is valid because GetUnreferencedProxies returns only
      // ManagedRemoteObject entries.
      foreach (ManagedRemoteObject proxy in unreferencedProxies)
      {
        this.CollectManagedRemoteObject(proxy);
      }
    }

    private void CollectManagedRemoteObject(ManagedRemoteObject proxy)
    {
      // A first check without the lock skips live proxies cheaply, leaving the locked recheck
      // below only for likely candidates.
      if (proxy.IsAlive)
      {
        return;
      }

      lock (this._managedObjectsLock)
      {
        // Recheck the alive state, the object may escape from GC.
        if (proxy.IsAlive)
        {
          return;
        }

        // The entry is removed before the remote dispose, so that a reference arriving meanwhile
        // makes GetOrAddRemoteObject create a fresh proxy.
        this._managedObjects.Remove(proxy.Reference);
      }

      WeakReference wref;
      if (proxy.Release(out wref))
      {
        // Collection of proxy may not be finished as there
        // are still objects referencing the proxy.
        // Now we have a big problem as two GC algorithms are not working on the same objects.
        throw new NotSupportedException("Rule of force GC changed, the implementation have to be updated.");
      }

      try
      {
        // A failing remote dispose is ignored, so one disconnected side does not stop the rest of
        // the sweep.
        this._remoteInvocation.InvokeDispose(proxy.Reference);
      }
      catch (Exception)
      {
        // The remote side got disconnected!
      }
    }
    #endregion

    #region IPassThroughInvoker implementation

    /// <summary>
    /// Called by a table that holds a proxy targeting an object on this table's remote side. A
    /// begin call records the callback channel before forwarding, because a callback can arrive
    /// before the forwarded call returns.
    /// </summary>
    PassThroughResult IPassThroughInvoker.PassThroughInvoke(ObjectReference objectReference, MethodReference method, IEnumerable<ParameterCarrier> parameterCarriers, IGenericInvocation callbackInvocation)
    {
      // Keep for async call end and cancel call.
      if (method.MethodType == MethodType.AsyncBegin)
      {
        lock (this._asyncCallsLock)
        {
          this._passThroughAsyncCalls.Add(method.AsyncResultReference, callbackInvocation);
        }
      }

      var originalResult = this._remoteInvocation.InvokeMethod(objectReference, method, parameterCarriers);
      var result = new PassThroughResultBuilder(this).Build(originalResult);

      // Remove after async call end, or after a begin that failed
      if (method.MethodType == MethodType.AsyncEnd || (method.MethodType == MethodType.AsyncBegin && originalResult.Exception != null))
      {
        // Entries are removed after an end call, or after a begin call whose result carries an
        // exception. After a failed begin, no callback or end call will follow.
        lock (this._asyncCallsLock)
        {
          if (this._passThroughAsyncCalls.ContainsKey(method.AsyncResultReference))
          {
            this._passThroughAsyncCalls.Remove(method.AsyncResultReference);
          }
        }
      }

      return result;
    }

    void IPassThroughInvoker.PassThroughDispose(ObjectReference objectReference)
    {
      // Forwards the dispose directly to this table's remote side, without touching this table's
      // own entries.
      this._remoteInvocation.InvokeDispose(objectReference);
    }

    #endregion

    #region Internal classes
    /// <summary>
    /// Holds weak references to released proxies that were still alive. A single thread-pool worker
    /// forces collections at the highest generation among them every five seconds until the list is
    /// empty.
    /// </summary>
    private class GcOrdinator
    {
      private readonly List<WeakReference> _objectsToCollect;
      private readonly object _objectsLock;
      /// <summary>
      /// Guarded by _objectsLock, and ensures that at most one worker runs at a time.
      /// </summary>
      private bool _bgThreadRunning;

      public GcOrdinator()
      {
        this._objectsToCollect = new List<WeakReference>();
        this._objectsLock = new object();
        this._bgThreadRunning = false;
      }

      public void RegisterObjectToCollect(WeakReference weakReference)
      {
        if (weakReference == null) { throw new ArgumentNullException("weakReference"); }

        // Objects already collected need no forced collection, so their weak references are not
        // stored.
        if (!weakReference.IsAlive)
        {
          return;
        }

        lock (this._objectsLock)
        {
          this._objectsToCollect.Add(weakReference);
          // The flag is set under the same lock that the worker uses to clear it when the list is
          // empty, so a registration made just as the worker stops still starts a new worker.
          if (!this._bgThreadRunning)
          {
            this.TraceLine("Start new GC ordinator thread.");
            ThreadPool.QueueUserWorkItem(this.GcThread);
            this._bgThreadRunning = true;
          }
        }
      }

      private static int GetGeneration(WeakReference wref)
      {
        // Collected or missing targets count as generation 0, so they do not raise the maximum.
        if (wref == null) { return 0; }
        var o = wref.Target;
        if (o == null) { return 0; }
        return GC.GetGeneration(o);
      }

      private void GcThread(object state)
      {
        // The proxy may be referenced by other objects. Moving on
        // for a short while and to give the upper layer a chance
        // to release it.
        Thread.Sleep(100);

        // Exceptions are traced and the loop continues. It ends only when ClearCollectedReferences
        // has emptied the list.
        while (true)
        {
          try
          {
            this.ClearCollectedReferences();
            int maxGeneration;
            lock (this._objectsLock)
            {
              if (this._objectsToCollect.Count == 0)
              {
                this.TraceLine("There is no alive object, GC ordinator thread will stop.");
                this._bgThreadRunning = false;
                break;
              }

              // The highest generation among the live targets decides how deep to collect. Objects
              // in generations 0 and 2, for example, force a collection through generation 2.
              maxGeneration = this._objectsToCollect.Select(GetGeneration).Max();
            }

            this.ForceGc(maxGeneration);

            // We have do a delay for a while to give user a chance
            // to release objects after finalizers run.
            Thread.Sleep(5000);
          }
          catch (Exception e)
          {
            this.TraceLine("Got exception in the GC thread of {0}: {1}", typeof(ManagedObjectTable).Name, e.ToString());
          }
        }
      }

      private void ClearCollectedReferences()
      {
        lock (this._objectsLock)
        {
          // The index advances only when an entry is kept, because RemoveAt shifts the following
          // entries down by one.
          for (var i = 0; i < this._objectsToCollect.Count; )
          {
            if (!this._objectsToCollect[i].IsAlive)
            {
              this.TraceLine("Object at index {0} not alive, removed from the list.", i);
              this._objectsToCollect.RemoveAt(i);
            }
            else
            {
              ++i;
            }
          }
        }
      }

      /// <summary>
      /// Collects, waits for finalizers, and collects again, so that objects released by those
      /// finalizers are also reclaimed within the same generations.
      /// </summary>
      [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.GC.Collect")]
      private void ForceGc(int maxGeneration)
      {
        this.TraceLine("Start forced GC with generation {0}.", maxGeneration);
        GC.Collect(maxGeneration, GCCollectionMode.Forced);
        GC.WaitForPendingFinalizers();
        GC.Collect(maxGeneration, GCCollectionMode.Forced);
      }

      private void TraceLine(string format, params object[] args)
      {
      }
    }
    #endregion
  }
}
