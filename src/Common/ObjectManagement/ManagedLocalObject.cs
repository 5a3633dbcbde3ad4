/*
 * Wraps an object that lives in this process so that its interface events are forwarded to a
 * remote side and its lifetime is reference-counted. ConnectEvents, given an IGenericInvocation,
 * builds one IL delegate per event of the interface and its base interfaces. Each delegate packs
 * the event arguments and passes them, with the event name, to EventHandler, which sends them
 * through InvokeMethod under this object's Reference. Release detaches those delegates, disposes
 * the object where allowed and clears it, offering a weak reference only for DTM and UI objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Reflection.Emit;
using Cynorix.ClrExtension.Common.Messages;
using Cynorix.ClrExtension.Common.ObjectManagement.Interfaces;
using Cynorix.Dtm;
using Cynorix.Dtm.Ui;

namespace Cynorix.ClrExtension.Common.ObjectManagement
{
    internal class ManagedLocalObject : ManagedObject
    {
        /// <summary>
        /// Interface whose events are connected; the reference constructor resolves it from the
        /// reference's interface name.
        /// </summary>
        readonly Type _interfaceType;
        /// <summary>
        /// Each connected event with its generated handler, kept so DisconnectEvents can remove
        /// exactly those delegates.
        /// </summary>
        readonly Dictionary<EventInfo, Delegate> _eventHandlers;
        IGenericInvocation _remoteInvocation;
        /// <summary>
        /// Both constructors start this at 1, so the creating holder already counts as one
        /// reference.
        /// </summary>
        int _referenceCounter;

        public ManagedLocalObject(object localObject, Type interfaceType)
            : base(interfaceType)
        {
            _referenceCounter = 1;
            _eventHandlers = new Dictionary<EventInfo, Delegate>();
            LocalObject = localObject;
            _interfaceType = interfaceType;
        }

        public ManagedLocalObject(object localObject, ObjectReference reference)
            : base(reference)
        {
            _referenceCounter = 1;
            _eventHandlers = new Dictionary<EventInfo, Delegate>();
            LocalObject = localObject;
            _interfaceType = TypeParser.GetType(reference.ImplementedInterface);
        }

        public object LocalObject
        {
            get;
            private set;
        }

        public int IncreaseReferenceCount()
        {
            return ++_referenceCounter;
        }

        /// <summary>
        /// Throws once the counter is already zero or below; from the initial 1, a single call
        /// returns 0.
        /// </summary>
        public int DecreaseReferenceCount()
        {
            if (_referenceCounter <= 0)
            {
                throw new InvalidOperationException("The reference counter could not be decreased to less than zero.");
            }

            return --_referenceCounter;
        }

        /// <summary>
        /// Only the first call stores the invocation and attaches handlers; later calls are
        /// ignored, so events are not attached twice and keep going to the first target.
        /// </summary>
        public void ConnectEvents(IGenericInvocation remoteInvocation)
        {
            if (_remoteInvocation == null)
            {
                _remoteInvocation = remoteInvocation;
                ConnectEvents(_interfaceType);
            }
        }

        public override object GetObject()
        {
            return LocalObject;
        }

        public override string ToString()
        {
            return LocalObject != null
                ? string.Format(System.Globalization.CultureInfo.InvariantCulture, "Local Object of type {0}", LocalObject.GetType().FullName)
                : string.Format(System.Globalization.CultureInfo.InvariantCulture, "Local Object (null)");
        }

        /// <summary>
        /// Only IDtm, IDtmUiFunction and IDtmInfoBuilder objects get a weak reference and a true
        /// result; the object is disconnected and dropped in either case.
        /// </summary>
        public override bool Release(out WeakReference target)
        {
            var isDtmOrUi = LocalObject is IDtm || LocalObject is IDtmUiFunction || LocalObject is IDtmInfoBuilder;
            target = isDtmOrUi ? new WeakReference(LocalObject) : null;

            DisconnectEvents();
            DisposeLocalObject();

            return isDtmOrUi;
        }

        private void ConnectEvents(Type interfaceType)
        {
            foreach (var eventInfo in interfaceType.GetEvents())
            {
                var eventHandlerType = eventInfo.EventHandlerType;
                var invokeMethod = eventHandlerType.GetMethod("Invoke");
                var parameterTypes = new List<Type>();
                // The method's first argument is this wrapper, which CreateDelegate binds below,
                // so the event's own arguments start at argument index 1.
                parameterTypes.Add(GetType());
                foreach (var parameter in invokeMethod.GetParameters())
                {
                    parameterTypes.Add(parameter.ParameterType);
                }

                var dynamicMethod = new DynamicMethod(string.Empty, invokeMethod.ReturnType, parameterTypes.ToArray(), GetType());
                // With the wrapper type removed, the list holds only the event's parameter types,
                // which size and fill the argument array.
                parameterTypes.RemoveAt(0);

                // Build IL and register the method to an dynamic method object.
                var generator = dynamicMethod.GetILGenerator();
                generator.DeclareLocal(typeof(string));
                generator.DeclareLocal(typeof(object[]));
                generator.DeclareLocal(typeof(object));
                // Local 1 holds the argument array, or null for events without parameters, which
                // EventHandler then sends as null parameters.
                if (parameterTypes.Count > 0)
                {
                    generator.Emit(OpCodes.Ldc_I4, parameterTypes.Count);
                    generator.Emit(OpCodes.Newarr, typeof(object));
                    generator.Emit(OpCodes.Stloc_1);
                }
                else
                {
                    generator.Emit(OpCodes.Ldnull);
                    generator.Emit(OpCodes.Stloc_1);
                }

                generator.Emit(OpCodes.Ldstr, eventInfo.Name);
                generator.Emit(OpCodes.Stloc_0);

                for (var index = 0; index < parameterTypes.Count; index++)
                {
                    generator.Emit(OpCodes.Ldloc_1);
                    generator.Emit(OpCodes.Ldc_I4, index);
                    // Value-type arguments are boxed so they fit an object[] element; for example,
                    // an int event argument at position 0 is loaded from argument 1, boxed and
                    // stored at index 0.
                    generator.Emit(OpCodes.Ldarg, (short)(index + 1));
                    if (parameterTypes[index].IsValueType)
                    {
                        generator.Emit(OpCodes.Box, parameterTypes[index]);
                    }

                    generator.Emit(OpCodes.Stelem_Ref);
                }

                generator.Emit(OpCodes.Ldarg_0);
                generator.Emit(OpCodes.Ldloc_0);
                generator.Emit(OpCodes.Ldloc_1);
                // The expression is never compiled; it only yields the MethodInfo of the private
                // EventHandler for the IL to call.
                Expression<Action<string, object[]>> call = (name, args) => EventHandler(name, args);
                var eventHandlerMethod = ((MethodCallExpression)call.Body).Method;
                generator.Emit(OpCodes.Call, eventHandlerMethod);
                generator.Emit(OpCodes.Ret);

                var eventHandler = dynamicMethod.CreateDelegate(eventHandlerType, this);
                eventInfo.AddEventHandler(LocalObject, eventHandler);
                // Dictionary.Add throws on a repeated EventInfo, which the single walk over base
                // interfaces avoids.
                _eventHandlers.Add(eventInfo, eventHandler);
            }

            // GetInterfaces lists the deeper interfaces too: only the top one walks them, so that each is connected once.
            if (interfaceType != _interfaceType)
            {
                return;
            }

            foreach (var nextInterface in interfaceType.GetInterfaces())
            {
                ConnectEvents(nextInterface);
            }
        }

        private void DisconnectEvents()
        {
            if (_eventHandlers.Count == 0)
            {
                // There is nothing to disconnect.
                return;
            }

            foreach (var pair in _eventHandlers)
            {
                pair.Key.RemoveEventHandler(LocalObject, pair.Value);
            }

            _eventHandlers.Clear();
        }

        private void DisposeLocalObject()
        {
            var disposableObject = LocalObject as IDisposable;
            // Windows Forms controls are left undisposed unless they are IProgressUi; the
            // reference is cleared in every case.
            if (disposableObject != null &&
                (!(LocalObject is System.Windows.Forms.Control) || LocalObject is Cynorix.Frame.Ui.IProgressUi))
            {
                disposableObject.Dispose();
            }

            LocalObject = null;
        }

        private void EventHandler(string eventName, object[] args)
        {
            var method = new MethodReference(MethodType.Event, eventName);
            ParameterCarrier[] parameters = null;
            if (args != null)
            {
                // Each argument is wrapped by ParameterCarrier.Create in order, keeping the
                // event's argument positions.
                parameters = args.Select(ParameterCarrier.Create).ToArray();
            }

            _remoteInvocation.InvokeMethod(Reference, method, parameters);
        }
    }
}
