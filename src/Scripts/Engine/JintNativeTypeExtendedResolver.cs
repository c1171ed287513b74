/*
 * Exposes members supplied by the manager's IObjectExtendedResolver to Jint. ResolveProperty turns
 * each extended accessor into a NativeDescriptor whose getter and setter are delegates over IL
 * emitted at run time. ResolveMethod returns the resolver's method map as is. Both methods read
 * ScriptEngineManager.Manager.Resolver on every call, so whatever resolver is current at that
 * moment is used. The emitted getter converts the JS owner to the accessor's declaring type, calls
 * Get, and converts the typed result back to a JsInstance; the setter converts both the owner and
 * the incoming value, then calls Set.
 */
using System;
using System.Collections.Generic;
using VALRELIO.Runtime.Scripts.Extended;
using Jint;
using System.Linq;
using Jint.Native;
using System.Reflection;
using System.Reflection.Emit;
using Jint.Marshal;
using VALRELIO.Runtime.Common.Logging;

namespace VALRELIO.Runtime.Scripts.Engine
{
    /// <summary>
    /// 基于Jint引擎的对象扩展解析工具
    /// </summary>
    class JintNativeTypeExtendedResolver : INativeTypeExtendedResolver
    {
        private static readonly IGTPLog logger = VALRELIOLogManager.GetLogger<JintNativeTypeExtendedResolver>();
        /// <summary>
        /// This is a fixed-size array behind IList, shared by every call, so adding to it throws
        /// NotSupportedException.
        /// </summary>
        private static NativeDescriptor[] EmptyDescriptors = new NativeDescriptor[] { };

        /// <summary>
        /// 解析属性访问器
        /// </summary>
        /// <param name="owner">Js属性产生的字典对象</param>
        /// <param name="marshaller">Jint中的属性转化器</param>
        /// <param name="type">CLR的类型，也就是属性的接收者</param>
        /// <returns>属性描述器</returns>
        public IList<NativeDescriptor> ResolveProperty(JsDictionaryObject owner, Jint.Marshaller marshaller, Type type)
        {
            IObjectExtendedResolver resolver = ScriptEngineManager.Manager.Resolver;
            if (resolver == null)
            {
                return EmptyDescriptors;
            }

            IList<IExtendedAccessor> accessorList = resolver.ResolveProperty(type);
            if (accessorList == null)
            {
                return EmptyDescriptors;
            }

            // A fresh getter and setter method is emitted for each accessor on every call, and
            // nothing is cached. ToList makes the emission happen here rather than when the list
            // is enumerated.
            return accessorList.Select(accessor =>
                new NativeDescriptor(owner, accessor.PropertyName, WrapGetProperty(accessor, marshaller), WrapSetProperty(accessor, marshaller))
            ).ToList();
        }
        /// <summary>
        /// 解析方法访问器
        /// </summary>
        /// <param name="owner">Js方法产生的字典对象</param>
        /// <param name="marshaller">Jint中的属性转化器</param>
        /// <param name="type">CLR的类型，也就是方法的接收者</param>
        /// <returns>方法名与方法信息的映射表</returns>
        public IDictionary<string, IList<MethodInfo>> ResolveMethod(JsDictionaryObject owner, Jint.Marshaller marshaller, Type type)
        {
            IObjectExtendedResolver resolver = ScriptEngineManager.Manager.Resolver;
            if (resolver == null)
            {
                // Both a missing resolver and a null map from it come back as null rather than an
                // empty dictionary.
                return null;
            }

            IDictionary<string, IList<MethodInfo>> methodList = resolver.ResolveMethod(type);
            if (methodList == null)
            {
                return null;
            }

            return methodList;
        }

        #region Inner moethd
        /// <summary>
        /// 包装Get属性的方法
        /// </summary>
        /// <param name="prop">获取器</param>
        /// <param name="marshaller">属性转化器</param>
        /// <returns>Get方法</returns>
        public JsGetter WrapGetProperty(IExtendedAccessor prop, Jint.Marshaller marshaller)
        {
            DynamicMethod method = null;
            if (method == null)
            {
                // The signature is (Marshaller, JsDictionaryObject, IExtendedAccessor) returning
                // JsInstance. Passing true for skipVisibility lets the emitted IL reach members
                // whose visibility would otherwise block it.
                method = new DynamicMethod("dynamicPropertyGetter1",
                    typeof(JsInstance),
                    new Type[] { typeof(Jint.Marshaller), typeof(JsDictionaryObject), typeof(IExtendedAccessor) },
                    this.GetType(), true);

                var getMethod = typeof(IExtendedAccessor)
                    .GetMethod("Get");

                ILGenerator generator = method.GetILGenerator();

                generator.DeclareLocal(prop.DeclaringType);//局部变量 index:0 hostObject
                generator.DeclareLocal(typeof(object));//局部变量 index:1
                generator.DeclareLocal(typeof(JsInstance));//局部变量 index:2

                generator.Emit(OpCodes.Ldarg_0);//变量 index:0
                generator.Emit(OpCodes.Ldarg_1);//变量 index:1
                // This converts the JS owner into the CLR host object typed as the accessor's
                // declaring type, using the marshaller in argument 0.
                generator.Emit(OpCodes.Callvirt, typeof(Jint.Marshaller).GetMethod("MarshalJsValue")
                    .MakeGenericMethod(prop.DeclaringType));

                generator.Emit(OpCodes.Stloc_0);//初始化局部变量 index:0 hostObject
                generator.Emit(OpCodes.Ldarg_2);//从堆中载入参数 index:2   prop
                generator.Emit(OpCodes.Ldloc_0);//从堆中载入局部变量 index:0 hostObject
                generator.Emit(OpCodes.Callvirt, getMethod);// 调用属性Get方法
                generator.Emit(OpCodes.Stloc_1);//初始化局部变量 index:1

                generator.Emit(OpCodes.Ldarg_0);//载入参数 index:0
                generator.Emit(OpCodes.Ldloc_1);//载入局部变量 index:1

                // Get returns object, so a value-type property is unboxed and a reference-type
                // property is cast. For example, for an int property a boxed 5 unboxes to 5 before
                // conversion. A null returned for a value type, or a value of the wrong type,
                // throws at run time.
                if (prop.PropertyType.IsValueType)
                {
                    generator.Emit(OpCodes.Unbox_Any, prop.PropertyType);
                }
                else
                {
                    generator.Emit(OpCodes.Castclass, prop.PropertyType);
                }

                // The method is closed over the property type, so the marshaller sees the declared
                // CLR type rather than object.
                generator.Emit(OpCodes.Call, typeof(Jint.Marshaller).GetMethod("MarshalClrValue")
                    .MakeGenericMethod(prop.PropertyType));
                generator.Emit(OpCodes.Ret);
            }

            // The delegate's parameter order must match the DynamicMethod's parameter types
            // exactly, or CreateDelegate throws ArgumentException.
            var accessor = (Func<Jint.Marshaller, JsDictionaryObject, IExtendedAccessor, JsInstance>)method
                    .CreateDelegate(typeof(Func<Jint.Marshaller, JsDictionaryObject, IExtendedAccessor, JsInstance>));

            // The returned JsGetter closes over marshaller and prop, so Jint supplies only the
            // owner object.
            return o => accessor(marshaller, o, prop);
        }

        /// <summary>
        /// 包装Set属性的方法
        /// </summary>
        /// <param name="prop">获取器</param>
        /// <param name="marshaller">属性转化器</param>
        /// <returns>Set方法</returns>
        public JsSetter WrapSetProperty(IExtendedAccessor prop, Jint.Marshaller marshaller)
        {
            DynamicMethod method = null;

            if (method == null)
            {
                // The signature is (Marshaller, JsDictionaryObject, JsInstance, IExtendedAccessor)
                // with no return value; argument 2 is the new JS value.
                method = new DynamicMethod("dynamicPropertySetter",
                    null,
                    new Type[] { typeof(Jint.Marshaller), typeof(JsDictionaryObject), typeof(JsInstance), typeof(IExtendedAccessor) },
                    this.GetType(), true);

                var setMethod = typeof(IExtendedAccessor)
                    .GetMethod("Set");

                ILGenerator generator = method.GetILGenerator();
                generator.DeclareLocal(prop.DeclaringType);
                generator.DeclareLocal(typeof(object));

                generator.Emit(OpCodes.Ldarg_0);//载入参数 index:0 marshaller
                generator.Emit(OpCodes.Ldarg_1);//载入参数 index:1 storage
                generator.Emit(OpCodes.Callvirt, typeof(Jint.Marshaller).GetMethod("MarshalJsValue")
                    .MakeGenericMethod(prop.DeclaringType));//属性marshaller 来转化为【CLR对象】

                generator.Emit(OpCodes.Stloc_0);//【保存】进入局部变量 变量index:0


                generator.Emit(OpCodes.Ldarg_0);//载入参数 Index:0 marshaller
                generator.Emit(OpCodes.Ldarg_2);//出入参数 index:2 Jint.Native.JsInstance 属性值
                generator.Emit(OpCodes.Callvirt, typeof(Jint.Marshaller).GetMethod("MarshalJsValue")
                    .MakeGenericMethod(prop.PropertyType));//属性marshaller 来转化为【CLR对象】

                // Set takes object, so after the JS value has been converted to the property type,
                // a value-type result is boxed before being stored in local 1.
                if (prop.PropertyType.IsValueType)
                {
                    generator.Emit(OpCodes.Box, prop.PropertyType);
                }

                generator.Emit(OpCodes.Stloc_1);//【保存】进入局部变量 Index:1

                generator.Emit(OpCodes.Ldarg_3);//【第4个参数】
                generator.Emit(OpCodes.Ldloc_0);//Load set目标内容
                generator.Emit(OpCodes.Ldloc_1);//Load set参数
                // The call is made on the accessor in argument 3 and receives the host object and
                // the converted value.
                generator.Emit(OpCodes.Callvirt, setMethod);//调用接口方法

                generator.Emit(OpCodes.Ret);//返回
            }

            var accessor = (Action<Jint.Marshaller, JsDictionaryObject, JsInstance, IExtendedAccessor>)method
                    .CreateDelegate(typeof(Action<Jint.Marshaller, JsDictionaryObject, JsInstance, IExtendedAccessor>));

            // Jint supplies the owner and the new value; marshaller and prop are bound here for
            // every call.
            return (o, v) => { accessor(marshaller, o, v, prop); };
        }
        #endregion
    }
}
