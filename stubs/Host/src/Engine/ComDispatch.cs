// Stands in for: the COM layer of the host application's native engine. The host hands the scripting API
// objects that implement its COM interfaces (ITrackCOM, IMediaCOM, IProjectCOM, ...); here each such object
// is a transparent proxy that forwards every interface call to the engine class behind it: to the method of
// the same name and parameter types, else, for a Get/Set pair nobody gave logic to, to a per-object value
// store (what was set is read back), else it fails naming the member.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace Host.Engine
{
    public class ComDispatch : RealProxy
    {
        private readonly object myTarget;
        private readonly Type myInterface;

        // values set through Set* members that have no engine logic, by interface + member + ids
        private readonly Dictionary<string, object> myStore;

        private ComDispatch(Type comInterface, object target) : base(comInterface)
        {
            myInterface = comInterface;
            myTarget = target;
            myStore = (target as EngineObject)?.Values ?? new Dictionary<string, object>();
        }

        /// <summary>Returns an object implementing the COM interface T whose calls go to target.</summary>
        public static T Create<T>(object target) where T : class
        {
            return (T)new ComDispatch(typeof(T), target).GetTransparentProxy();
        }

        public override IMessage Invoke(IMessage msg)
        {
            IMethodCallMessage call = (IMethodCallMessage)msg;
            MethodInfo member = (MethodInfo)call.MethodBase;
            object[] args = call.Args;
            try
            {
                object result;
                MethodInfo handler = FindHandler(member);
                if (handler == null)
                    result = Store(member, args);
                else
                    result = handler.Invoke(myTarget, args);
                // a handler without a result stands for success of an HRESULT member
                if (result == null && member.ReturnType == typeof(int))
                    result = 0;
                return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
            }
            catch (TargetInvocationException ex)
            {
                return new ReturnMessage(ex.InnerException, call);
            }
            catch (Exception ex)
            {
                return new ReturnMessage(ex, call);
            }
        }

        private MethodInfo FindHandler(MethodInfo member)
        {
            ParameterInfo[] wanted = member.GetParameters();
            foreach (MethodInfo m in myTarget.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
            {
                if (m.Name != member.Name)
                    continue;
                ParameterInfo[] have = m.GetParameters();
                if (have.Length != wanted.Length)
                    continue;
                bool same = true;
                for (int i = 0; i < have.Length && same; i++)
                    same = SameType(have[i].ParameterType, wanted[i].ParameterType);
                if (same)
                    return m;
            }
            return null;
        }

        // by-reference types are compared through their element types (Mono makes several of each)
        private static bool SameType(Type a, Type b)
        {
            if (a.IsByRef != b.IsByRef)
                return false;
            return a.IsByRef ? a.GetElementType() == b.GetElementType() : a == b;
        }

        private static object DefaultOf(Type t)
        {
            return t.IsValueType ? Activator.CreateInstance(t) : (t == typeof(string) ? "" : null);
        }

        // Get<X>(ids..., out values...) reads what Set<X>(ids..., values...) stored; other members have no
        // engine behaviour and fail.
        private object Store(MethodInfo member, object[] args)
        {
            string name = member.Name;
            ParameterInfo[] ps = member.GetParameters();
            bool isGet = name.StartsWith("Get") && ps.Length > 0 && ps[ps.Length - 1].IsOut;
            bool isSet = name.StartsWith("Set") && ps.Length > 0 && !ps[ps.Length - 1].IsOut;
            if (!isGet && !isSet)
                throw new NotImplementedException(myInterface.Name + "." + name + " (host stand-in)");

            // the values are the getter's out parameters, the set's last as many arguments
            MethodInfo getter = isGet ? member : myInterface.GetMethod("Get" + name.Substring(3));
            int count = getter == null ? 1 : Array.FindAll(getter.GetParameters(), p => p.IsOut).Length;
            int ids = isGet ? ps.Length - count : Math.Max(0, ps.Length - count);
            string key = myInterface.Name + "." + name.Substring(3);
            for (int i = 0; i < ids; i++)
                key += "|" + args[i];
            object ret = member.ReturnType == typeof(int) ? (object)0 : null;
            lock (myStore)
            {
                if (isSet)
                {
                    object[] set = new object[ps.Length - ids];
                    Array.Copy(args, ids, set, 0, set.Length);
                    myStore[key] = set;
                    return ret;
                }
                object stored;
                object[] values = myStore.TryGetValue(key, out stored) ? (object[])stored : null;
                for (int i = ids; i < ps.Length; i++)
                    args[i] = values != null && i - ids < values.Length ? values[i - ids] : DefaultOf(ps[i].ParameterType.GetElementType());
                if (values == null && ret != null)
                    ret = 1;
            }
            return ret;
        }
    }
}

namespace Host.Engine
{
    /// <summary>Base of the engine classes behind the COM interfaces: holds the values of their plain Get/Set pairs.</summary>
    public class EngineObject
    {
        public readonly Dictionary<string, object> Values;

        /// <summary>shared: the store of the object this one is a view of (values outlive the view)</summary>
        public EngineObject(Dictionary<string, object> shared = null)
        {
            Values = shared ?? new Dictionary<string, object>();
        }
    }
}
