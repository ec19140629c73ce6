/*
 * Static reflection helpers that build closed generic types and methods from runtime Type values,
 * create and invoke them, attach and detach event handlers by name, read delegate signatures, scan
 * loaded assemblies for concrete subtypes, and expand delimited object paths inside text. Most
 * overloads only wrap a single Type into an array or pass null for missing arguments, then forward
 * to one full-form method. The real work is in CreateGenericInstance, GetGenericMethod,
 * InvokeGenericMethod, AttachEventHandler, DetachEventHandler and the two pattern resolvers.
 * ResolveObjectHierarchyPattern finds tokens in a string and looks up each token's first segment
 * in a dictionary. It hands the rest of the path to ResolveObjectHierarchyPatternValue, which
 * walks properties, fields and parameterless methods one segment at a time. No state is kept
 * between calls.
 */
namespace SyteVia.Common
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Text.RegularExpressions;

    public static class ReflectionUtility
    {
        #region For Generic code manipulation

        /// <summary>
        /// True for any Nullable&lt;T&gt; and for the open definition itself, so int? and
        /// typeof(Nullable&lt;&gt;) pass while int and string fail.
        /// </summary>
        public static bool IsNullableType(Type type)
        {
            return (type.IsGenericType &&
                    type.GetGenericTypeDefinition() == typeof(Nullable<>));
        }

        /// <summary>
        /// Returns a type that can hold null for the given type: reference types and
        /// Nullable&lt;T&gt; come back as they are, and any other value type is wrapped, so int
        /// gives int? while string and int? are returned unchanged.
        /// </summary>
        public static Type GetReferenceType(Type type)
        {
            Type itemType = null;

            if (type.IsValueType)
            {
                if (IsNullableType(type))
                {
                    itemType = type;
                }
            }
            else
            {
                return type;
            }

            // itemType is still null here only for a non-nullable value type, which is the case
            // that gets wrapped in Nullable<>.
            return itemType ?? GetGenericType(typeof(Nullable<>), type);
        }

        public static Type GetGenericType(Type genericRootType, Type genericTypeParam)
        {
            return GetGenericType(genericRootType, new Type[] { genericTypeParam });
        }

        /// <summary>
        /// MakeGenericType throws when the count or constraints of the type arguments do not fit
        /// the open definition, for example List&lt;&gt; given two types.
        /// </summary>
        public static Type GetGenericType(Type genericRootType, Type[] genericTypeParams)
        {
            return genericRootType.MakeGenericType(genericTypeParams);
        }

        public static object CreateGenericInstance(Type genericRootType, Type genericTypeParam)
        {
            return CreateGenericInstance(genericRootType, new Type[] { genericTypeParam });
        }

        public static object CreateGenericInstance(Type genericRootType, Type[] genericTypeParams)
        {
            return CreateGenericInstance(genericRootType, genericTypeParams, null);
        }

        /// <summary>
        /// Exceptions from building the closed type or from running its constructor reach the
        /// caller unchanged.
        /// </summary>
        public static object CreateGenericInstance(Type genericRootType, Type[] genericTypeParams, object[] constructorParams)
        {
            Type genericType = GetGenericType(genericRootType, genericTypeParams);

            object status;
            try
            {
                // A null or empty argument array selects the parameterless constructor, and the
                // true flag lets it be non-public; CreateGenericInstance(typeof(List<>),
                // typeof(int)) yields an empty List<int>.
                if (constructorParams == null)
                {
                    status = Activator.CreateInstance(genericType, true);
                }
                else
                {
                    if (constructorParams.Length <= 0)
                    {
                        status = Activator.CreateInstance(genericType, true);
                    }
                    else
                    {
                        // With arguments, only public constructors are considered and one must
                        // accept these argument values, so a type whose only fitting constructor
                        // is non-public fails here.
                        status = Activator.CreateInstance(genericType, constructorParams);
                    }
                }
                
                return status;
            }
            catch
            {
                throw;
            }
        }

        public static MethodInfo GetGenericMethod(Type rootType, Type genericTypeParam, string methodName)
        {
            return GetGenericMethod(rootType, new Type[] { genericTypeParam }, methodName);
        }

        public static MethodInfo GetGenericMethod(Type rootType, Type[] genericTypeParams, string methodName)
        {
            return GetGenericMethod(rootType, genericTypeParams, methodName, null);
        }

        public static MethodInfo GetGenericMethod(Type rootType, Type genericTypeParam, string methodName, Type[] parameterTypes)
        {
            return GetGenericMethod(rootType, new Type[] { genericTypeParam }, methodName, parameterTypes);
        }

        /// <summary>
        /// The method is looked up by name among public members only, since neither GetMethod call
        /// passes binding flags; without parameter types the name alone must identify a single
        /// method, as Type.GetMethod(string) throws AmbiguousMatchException for overloaded names.
        /// </summary>
        public static MethodInfo GetGenericMethod(Type rootType, Type[] genericTypeParams, string methodName, Type[] parameterTypes)
        {
            MethodInfo gmi;

            if (parameterTypes == null)
            {
                gmi = rootType.GetMethod(methodName);
            }
            else
            {
                if (parameterTypes.Length <= 0)
                {
                    gmi = rootType.GetMethod(methodName);
                }
                else
                {
                    gmi = rootType.GetMethod(methodName, parameterTypes);
                }
            }

            // A missing method yields null rather than an exception, and InvokeGenericMethod
            // passes that null on to its caller.
            if (gmi == null)
            {
                return null;
            }                

            // The method found must be a generic definition taking as many type arguments as
            // genericTypeParams holds, otherwise MakeGenericMethod throws.
            return gmi.MakeGenericMethod(genericTypeParams);
        }

        public static object InvokeGenericMethod(Type rootType, Type genericTypeParam, string methodName)
        {
            return InvokeGenericMethod(rootType, new Type[] { genericTypeParam }, methodName);
        }

        public static object InvokeGenericMethod(Type rootType, Type genericTypeParam, string methodName, object instance)
        {
            return InvokeGenericMethod(rootType, new Type[] { genericTypeParam }, methodName, instance);
        }

        public static object InvokeGenericMethod(Type rootType, Type genericTypeParam, string methodName, object[] parameters)
        {
            return InvokeGenericMethod(rootType, new Type[] { genericTypeParam }, methodName, parameters);
        }

        public static object InvokeGenericMethod(Type rootType, Type genericTypeParam, string methodName, object instance, object[] parameters)
        {
            return InvokeGenericMethod(rootType, new Type[] { genericTypeParam }, methodName, instance, parameters);
        }

        public static object InvokeGenericMethod(Type rootType, Type[] genericTypeParams, string methodName)
        {
            return InvokeGenericMethod(rootType, genericTypeParams, methodName, null, null);
        }

        public static object InvokeGenericMethod(Type rootType, Type[] genericTypeParams, string methodName, object instance)
        {
            return InvokeGenericMethod(rootType, genericTypeParams, methodName, instance, null);
        }

        public static object InvokeGenericMethod(Type rootType, Type[] genericTypeParams, string methodName, object[] parameters)
        {
            return InvokeGenericMethod(rootType, genericTypeParams, methodName, null, parameters);
        }

        /// <summary>
        /// A null instance means a static call, and the result is null both when no method matches
        /// and when the invoked method returns void.
        /// </summary>
        public static object InvokeGenericMethod(Type rootType, Type[] genericTypeParams, string methodName, object instance, object[] parameters)
        {
            List<Type> parameterTypes = null;
            // Overload selection uses each argument's runtime type, so every element must be
            // non-null because GetType is called on it.
            if (parameters != null && parameters.Length > 0)
            {
                parameterTypes = new List<Type>();
                foreach (object parameter in parameters)
                {
                    parameterTypes.Add(parameter.GetType());                        
                }
            }

            MethodInfo gmi;
            if (parameterTypes == null)
            {
                gmi = GetGenericMethod(rootType, genericTypeParams, methodName);
            }
            else
            {
                gmi = GetGenericMethod(rootType, genericTypeParams, methodName, parameterTypes.ToArray());
            }

            if (gmi == null)
            {
                return null;
            }

            // Invoke receives the original argument array, which is null when no arguments were
            // given, so the method found by name must then take no parameters.
            return gmi.Invoke(instance, parameters);
        }

        /// <summary>
        /// Determines if the testDerivedType type is derived from the testBaseType type.  Unlike 
        /// Type.IsSubclassOf, this method will return true if testDerivedType and testBaseType are 
        /// the same type.
        /// </summary>
        /// <param name="testDerivedType"></param>
        /// <param name="testBaseType"></param>
        /// <returns>True if testDerivedType and testBaseType are the same type or if testDerivedType 
        /// is derived from the testBaseType. False if testDerivedType or testBaseType are null or if 
        /// the testDerivedType does not inherit from testBaseType</returns>
        public static bool IsImplementationOf(Type testDerivedType, Type testBaseType)
        {
            if (testDerivedType == null)
            {
                return false;
            }

            if (testBaseType == null)
            {
                return false;
            }
            
            try
            {
                // IsAssignableFrom also holds when testBaseType is an interface that
                // testDerivedType implements, so List<int> against IEnumerable<int> gives true;
                // any exception it raises becomes false.
                return testBaseType.IsAssignableFrom(testDerivedType);
            }
            catch
            {
                return false;
            }
        }

        public static bool IsImplementationOf<TestDerivedType, TestBaseType>()
        {
            return IsImplementationOf(typeof(TestDerivedType), typeof(TestBaseType));
        }

        /// <summary>
        /// Both the event and the handler are searched by name across public, non-public, instance
        /// and static members; either one missing gives null instead of an exception, while an
        /// overloaded handler name makes GetMethod throw AmbiguousMatchException.
        /// </summary>
        public static Delegate AttachEventHandler(object sinkObject, string sinkEventHandlerMethodName, object sourceObject, string sourceEventName)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

            EventInfo ei = sourceObject.GetType().GetEvent(sourceEventName, flags);
            if (ei == null)
            {
                return null;
            }

            MethodInfo emi = sinkObject.GetType().GetMethod(sinkEventHandlerMethodName, flags);
            if (emi != null)
            {
                return AttachEventHandler(sinkObject, emi, sourceObject, ei);
            }

            return null;
        }

        /// <summary>
        /// Same event lookup as the name-based overload, for callers that already hold the
        /// handler's MethodInfo.
        /// </summary>
        public static Delegate AttachEventHandler(object sinkObject, MethodInfo sinkEventHandlerMethodInfo, object sourceObject, string sourceEventName)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

            EventInfo ei = sourceObject.GetType().GetEvent(sourceEventName, flags);
            if (ei == null)
            {
                return null;
            }

            return AttachEventHandler(sinkObject, sinkEventHandlerMethodInfo, sourceObject, ei);
        }

        public static Delegate AttachEventHandler(object sinkObject, string sinkEventHandlerMethodName, object sourceObject, EventInfo sourceEventInfo)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

            MethodInfo emi = sinkObject.GetType().GetMethod(sinkEventHandlerMethodName, flags);
            if (emi != null)
            {
                return AttachEventHandler(sinkObject, emi, sourceObject, sourceEventInfo);
            }

            return null;
        }

        /// <summary>
        /// The handler is bound to sinkObject as a delegate of the event's own handler type, so its
        /// signature must fit that type or CreateDelegate throws; keep the returned delegate, since
        /// DetachEventHandler needs it to remove the subscription.
        /// </summary>
        public static Delegate AttachEventHandler(object sinkObject, MethodInfo sinkEventHandlerMethodInfo, object sourceObject, EventInfo sourceEventInfo)
        {
            Delegate del = Delegate.CreateDelegate(sourceEventInfo.EventHandlerType, sinkObject, sinkEventHandlerMethodInfo);
            // The non-public accessor is taken too, for events found through the NonPublic flag.
            MethodInfo addHandler = sourceEventInfo.GetAddMethod(true);
            object[] parameters = new object[] { del };
            // Invoking the add accessor subscribes just as += would, including on private or
            // static events; for a static event Invoke ignores the source instance.
            addHandler.Invoke(sourceObject, parameters);

            return del;
        }

        /// <summary>
        /// An unknown event name returns without doing anything.
        /// </summary>
        public static void DetachEventHandler(Delegate attachedDelegate, object sourceObject, string sourceEventName)
        {
            BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

            EventInfo ei = sourceObject.GetType().GetEvent(sourceEventName, flags);
            if (ei == null)
            {
                return;
            }

            DetachEventHandler(attachedDelegate, sourceObject, ei);
        }

        /// <summary>
        /// The delegate should equal the one AttachEventHandler returned, with the same target and
        /// method; with a standard event, removing a delegate that is not subscribed changes
        /// nothing.
        /// </summary>
        public static void DetachEventHandler(Delegate attachedDelegate, object sourceObject, EventInfo sourceEventInfo)
        {
            MethodInfo removeHandler = sourceEventInfo.GetRemoveMethod(true);
            object[] parameters = new object[] { attachedDelegate };
            removeHandler.Invoke(sourceObject, parameters);
        }

        /// <summary>
        /// Reads the return type of the delegate's Invoke method, so Func&lt;int, string&gt; gives
        /// string and Action gives void.
        /// </summary>
        public static Type GetDelegateReturnType(Type delegateType)
        {
            // Every delegate type declared in C# derives directly from MulticastDelegate, so this
            // rejects ordinary classes and also the Delegate and MulticastDelegate types
            // themselves.
            if (delegateType.BaseType != typeof(MulticastDelegate))
            {
                throw new ApplicationException(string.Format("Non-delegate type '{0}' passed to ReflectionUtility.GetDelegateReturnType", delegateType.FullName));
            }

            MethodInfo delegateMethodInvocation =
              delegateType.GetMethod("Invoke");
            if (null == delegateMethodInvocation)
            {
                throw new ApplicationException(string.Format("Non-delegate type '{0}' passed to ReflectionUtility.GetDelegateReturnType does not have an Invoke method", delegateType.FullName));
            }

            return delegateMethodInvocation.ReturnType;
        }

        /// <summary>
        /// Same checks as GetDelegateReturnType, then the Invoke parameters in declaration order,
        /// so Func&lt;int, string&gt; gives a one-element array holding int.
        /// </summary>
        public static Type[] GetDelegateParameterTypes(Type delegateType)
        {
            if (delegateType.BaseType != typeof(MulticastDelegate))
            {
                throw new ApplicationException(string.Format("Non-delegate type '{0}' passed to ReflectionUtility.GetDelegateParameterTypes", delegateType.FullName));
            }

            MethodInfo delegateMethodInvocation =
              delegateType.GetMethod("Invoke");
            if (null == delegateMethodInvocation)
            {
                throw new ApplicationException(string.Format("Non-delegate type '{0}' passed to ReflectionUtility.GetDelegateParameterTypes does not have an Invoke method", delegateType.FullName));
            }

            return GetMethodInfoParameterTypes(delegateMethodInvocation);
        }

        /// <summary>
        /// A method without parameters yields an empty array, never null.
        /// </summary>
        public static Type[] GetMethodInfoParameterTypes(MethodInfo mi)
        {
            ParameterInfo[] pis = mi.GetParameters();
            Type[] parameterTypes = new Type[pis.Length];
            for (int iPi = 0; iPi < pis.Length; iPi++)
            {
                parameterTypes[iPi] = pis[iPi].ParameterType;
            }

            return parameterTypes;
        }

        /// <summary>
        /// Only assemblies already loaded at call time are scanned, and the result is null rather
        /// than an empty list when nothing matches.
        /// </summary>
        public static List<Type> GetDerivedTypes(Type rootType)
        {
            List<Type> derivedTypes = null;

            Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly assembly in loadedAssemblies)
            {
                derivedTypes = AddDerivedTypes(rootType, assembly, derivedTypes);
            }

            return derivedTypes;
        }

        public static List<Type> GetDerivedTypes(Type rootType, Assembly assembly)
        {
            return AddDerivedTypes(rootType, assembly, null);
        }

        /// <summary>
        /// Since IsImplementationOf accepts a type itself, a non-abstract rootType appears in its
        /// own result, and an interface root gathers its implementing classes and structs. The list
        /// is created on the first match and appended to across calls, so results from several
        /// assemblies accumulate. Exceptions from GetTypes propagate.
        /// </summary>
        private static List<Type> AddDerivedTypes(Type rootType, Assembly assembly, List<Type> derivedTypes)
        {
            foreach (Type type in assembly.GetTypes())
            {
                if (IsImplementationOf(type, rootType) && !type.IsAbstract && !type.IsInterface)
                {
                    if (derivedTypes == null)
                    {
                        derivedTypes = new List<Type>();
                    }

                    derivedTypes.Add(type);
                }
            }

            return derivedTypes;
        }

        /// <summary>
        /// With the %% delimiter, text such as %%order.Customer.Name%% forms one token.
        /// </summary>
        public static string ResolveObjectHierarchyPattern(IDictionary<string, object> rootObjects, string workingString)
        {
            return ResolveObjectHierarchyPattern(rootObjects, workingString, "%%");
        }

        public static string ResolveObjectHierarchyPattern(IDictionary<string, object> rootObjects, string workingString, string delimiter)
        {
            // When SafeValue.IsNull reports the dictionary as null, the text comes back untouched.
            if (SafeValue.IsNull(rootObjects))
            {
                return workingString;
            }

            if (!string.IsNullOrEmpty(workingString))
            {
                // The delimiter goes into the pattern unescaped, so regex metacharacters in it act
                // as regex syntax; the lazy group accepts only word characters, dots and empty
                // parentheses, so brackets never reach the path resolver from here.
                Regex regex = new Regex(string.Format(@"{0}((?:\w|\.|\(\))+?){0}", delimiter),
                    RegexOptions.IgnoreCase | RegexOptions.Multiline);

                string result = workingString;
                MatchCollection matches = regex.Matches(workingString);
                if (matches != null && matches.Count > 0)
                {
                    // Matches come from the original string while replacements go into result;
                    // Replace swaps every copy of a token at its first hit, and a later duplicate
                    // is skipped by the Contains check once its name no longer appears in result.
                    foreach (Match match in matches)
                    {
                        string pattern = match.Groups[1].Value;
                        if (string.IsNullOrEmpty(pattern) || !result.Contains(pattern))
                        {
                            continue;
                        }

                        // The first segment names a dictionary entry and the rest is the member
                        // path, so user.Address.City looks up key user and resolves Address.City
                        // on its value.
                        string[] nameParts = pattern.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                        if (nameParts != null && nameParts.Length > 0)
                        {
                            // Tokens with an unknown key or a null root value stay in the text as
                            // written.
                            if (rootObjects.ContainsKey(nameParts[0]))
                            {
                                object resultObject = rootObjects[nameParts[0]];
                                if ((!SafeValue.IsNull(resultObject)))
                                {
                                    if (nameParts.Length > 1)
                                    {
                                        // Any exception while walking the path becomes null, which
                                        // below turns into an empty replacement rather than an
                                        // error.
                                        try
                                        {
                                            resultObject = ResolveObjectHierarchyPatternValue(resultObject, string.Join(".", nameParts, 1, nameParts.Length - 1));
                                        }
                                        catch
                                        {
                                            resultObject = null;
                                        }
                                    }

                                    string replacement = string.Empty;
                                    if (!SafeValue.IsNull(resultObject))
                                    {
                                        if (resultObject is string)
                                        {
                                            replacement = (string)resultObject;
                                        }
                                        else
                                        {
                                            // Non-string values go through
                                            // SafeValue.Generic<string>; a token with no path,
                                            // such as %%user%%, converts the dictionary value
                                            // itself.
                                            replacement = SafeValue.Generic<string>(resultObject);
                                        }
                                    }

                                    result = result.Replace(match.Value, replacement);
                                }
                            }
                        }
                    }
                }

                return result;
            }

            return workingString;
        }

        /// <summary>
        /// Passing a Type instead of an instance starts from that type's static members with a null
        /// target. Each segment tries a property, then a field, then a method, across public,
        /// non-public, instance and static members, and a null at any step ends the walk with null.
        /// </summary>
        public static object ResolveObjectHierarchyPatternValue(object rootObject, string pattern)
        {
            Type rootType;
            object currentObject;
            Type currentObjectType;
            BindingFlags flags;
            string[] tokens;
            string name;
            bool isMethod;
            bool isIndexed;
            bool isQuotedIndex;
            bool isResolved;
            string indexValue;
            int indexNumber;
            int indexStart;
            int indexEnd;
            PropertyInfo pi;
            MethodInfo mi;
            FieldInfo fi;

            if (SafeValue.IsNull(rootObject))
            {
                return null;
            }

            if (string.IsNullOrEmpty(pattern))
            {
                return null;
            }

            if (rootObject is Type)
            {
                rootType = (Type)rootObject;
                rootObject = null;
            }
            else
            {
                rootType = rootObject.GetType();
            }

            currentObject = rootObject;
            currentObjectType = rootType;
            flags = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

            // Segments are split on every dot before brackets are read, so a quoted index cannot
            // itself contain a dot.
            tokens = pattern.Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (string namePart in tokens)
            {
                if (string.IsNullOrEmpty(namePart))
                {
                    continue;
                }

                indexValue = SafeValue.DefaultString;
                indexNumber = -1;
                name = namePart;

                // A segment containing () is resolved only as a method, with every () removed, so
                // GetCount() looks for GetCount.
                isMethod = name.Contains("()");
                if (isMethod)
                {
                    name = name.Replace("()", "");
                }

                // Bracket text lies between the first [ and first ]: Item[2] gives name Item and
                // index number 2, while Item['key'] or Item["key"] gives index string key with
                // indexNumber left at -1, so the string branch is taken.
                isIndexed = name.Contains("[") && name.Contains("]");
                if (isIndexed)
                {
                    indexStart = name.IndexOf('[');
                    indexEnd = name.IndexOf(']');
                    indexValue = name.Substring(indexStart + 1, indexEnd - indexStart - 1);
                    indexValue = indexValue.Replace("\"", "'");
                    isQuotedIndex = indexValue.Contains("'");
                    indexValue = indexValue.Replace("'", "");
                    if (!isQuotedIndex)
                    {
                        indexNumber = SafeValue.Integer(indexValue);
                    }

                    name = name.Substring(0, indexStart);
                }

                isResolved = false;
                if (!isMethod)
                {
                    // An index applies only when the named property itself has index parameters,
                    // as with the Item indexer of a list or dictionary; for an ordinary property
                    // such as Items[2] the value is read and the bracket is ignored.
                    pi = currentObjectType.GetProperty(name, flags);
                    if (pi != null)
                    {
                        isResolved = true;
                        if (pi.GetIndexParameters().Length <= 0)
                        {
                            currentObject = pi.GetValue(currentObject, null);
                        }
                        else if (indexNumber != -1)
                        {
                            currentObject = pi.GetValue(currentObject, new object[] { indexNumber });
                        }
                        else if (!string.IsNullOrEmpty(indexValue))
                        {
                            currentObject = pi.GetValue(currentObject, new object[] { indexValue });
                        }
                        else
                        {
                            // An indexed property without an index ends the walk and returns the
                            // object that owns the indexer.
                            return currentObject;
                        }

                        if (SafeValue.IsNull(currentObject))
                        {
                            return currentObject;
                        }

                        // Later segments are looked up on the value's runtime type, not the
                        // declared property type, so members of a subclass are reachable.
                        currentObjectType = currentObject.GetType();
                    }
                    else
                    {
                        // Fields are tried only when no property of that name exists.
                        fi = currentObjectType.GetField(name, flags);
                        if (fi != null)
                        {
                            isResolved = true;
                            currentObject = fi.GetValue(currentObject);
                            if (SafeValue.IsNull(currentObject))
                            {
                                return currentObject;
                            }

                            currentObjectType = currentObject.GetType();
                        }
                    }
                }

                // Reached for () segments and for names matching no property or field; the method
                // is invoked with no arguments, so it must take none, and an overloaded name makes
                // GetMethod throw.
                if (!isResolved)
                {
                    mi = currentObjectType.GetMethod(name, flags);
                    // A name that matches nothing is skipped and the walk continues from the same
                    // object, so Name.Missing.Length gives the same value as Name.Length.
                    if (mi != null)
                    {
                        currentObject = mi.Invoke(currentObject, null);
                        if (SafeValue.IsNull(currentObject))
                        {
                            return currentObject;
                        }

                        currentObjectType = currentObject.GetType();
                    }
                }
            }

            return currentObject;
        }
        #endregion
    }
}
