/*
 * Marks a class, interface or struct with a method name given as a string, which it stores in
 * MethodName.
 */
using System;

namespace SyteVia.Common.Serialization
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Struct)]
    public sealed class XmlSchemaValidatorAttribute : Attribute
    {
        public XmlSchemaValidatorAttribute(string methodName)
        {
            MethodName = methodName;
        }

        public string MethodName { get; set; }
    }
}
