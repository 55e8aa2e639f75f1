/*
 * Defines an attribute that carries three boolean flags, read and written through paired get and
 * set methods, and may be applied repeatedly to most kinds of declaration.
 */
using System;
using System.Runtime.InteropServices;

namespace FlagAttributes
{
    [ComVisible(true)]
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Delegate, AllowMultiple = true, Inherited = false)]
    internal sealed class FeatureToggleAttribute : Attribute
    {
        private bool visible;
        /// <summary>
        /// Because these are methods, not properties, the flags cannot be given as named arguments
        /// where the attribute is applied.
        /// </summary>
        public bool GetVisible() => visible;
        public void SetVisible(bool value) => visible = value;

        private bool enabled;
        public bool GetEnabled() => enabled;
        public void SetEnabled(bool value) => enabled = value;

        private bool locked;
        public bool GetLocked() => locked;
        public void SetLocked(bool value) => locked = value;

        public FeatureToggleAttribute()
        {
            // All three flags start true, so an instance whose setters are never called reports
            // visible, enabled and locked.
            visible = true;
            enabled = true;
            locked = true;
        }
    }
}
