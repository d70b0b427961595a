/*
 * Marks a method or delegate, at most once per target, with a SafetyLevel. The level is fixed in
 * the constructor and read back through Safe.
 */
using System;

namespace Steamworks
{
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Delegate, AllowMultiple = false)]
    public class MessageHandlerAttribute : Attribute
    {
        public enum SafetyLevel
        {
            ThreadSafe,
            PartialySafe,
            NotSafe
        }

        readonly SafetyLevel safe;

        public MessageHandlerAttribute(SafetyLevel safe)
        {
            this.safe = safe;
        }

        public SafetyLevel Safe { get { return safe; } }
    }
}
