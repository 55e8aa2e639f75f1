using System;

namespace Automation.Common
{
    /// <summary>
    /// This attribute is used to represent a string value for a value in an enum.
    /// </summary>
    public class StringValueAttribute : System.Attribute
    {

        // Define string value
        private string stringValue;

        /// <summary>
        /// Null is accepted and stored as is, so Value and ToString can both return null.
        /// </summary>
        public StringValueAttribute(string value)
        {
            // Set it on the member variable
            this.stringValue = value;
        }

        public string Value
        {
            get { return this.stringValue; }

        }

        // Override the ToString method in this attribute class to return the value 
        //stored in the stringValue member variable.
        public override string ToString()
        {
            return this.stringValue;
        }

    }

    /// <summary>
    /// StringEnum class is used to access string value enumerations.
    /// </summary>
    public static class StringEnum
    {
        /// <summary>
        /// This function will return the associated getstringvalue for the value in an enum.
        /// </summary>
        /// <param name="value">enum value</param>
        /// <returns>string value</returns>
        public static string GetStringValue(Enum value)
        {

            //The GetType() method of the value that was passed in belongs to the Enum class and returns the type of the current instance.
            //This type is then used to call the GetField method passing in the current value instance converted to a string using
            //the ToString() method.

            //The GetField method returns an object of type FieldInfo, which is part of the System.Reflection namespace. 
            //This class discovers the attributes of a field and provides access to the field metadata.

            // Get the type
            string stringValue = null;

            // A null argument throws here, and a value that is not a declared member (such as a
            // combined flags value) makes GetField return null, so the next call throws.
            Type type = value.GetType();

            // Get fieldinfo for this type
            System.Reflection.FieldInfo fieldInfo = type.GetField(value.ToString());

            // Get the stringvalue attributes
            StringValueAttribute[] attribs = fieldInfo.GetCustomAttributes(
                typeof(StringValueAttribute), false) as StringValueAttribute[];

            // Return the first if there was a match.
            if (attribs != null)
                if (attribs.Length > 0)
                {

                    // Only the first attribute is used; with none found the method returns null
                    // rather than the member name.
                    stringValue = attribs[0].Value;
                }

            return stringValue;

        }
        /// <summary>
        /// This function will return the enum value for the associated string value.
        /// </summary>
        /// <param name="value">string value</param>
        /// <param name="EnumType">enum to be searched</param>
        /// <returns>enum value</returns>
        public static object GetEnumByStringvalue(string value, Type EnumType)
        {
            // Look for our string value associated with fields in this enum
            foreach (Enum enumValue in Enum.GetValues(EnumType))
            {
                // Check for our custom attribute
                System.Reflection.FieldInfo fi = EnumType.GetField(enumValue.ToString());
                // Every member of the enum must carry a StringValueAttribute, otherwise attributes
                // is empty and indexing it throws.
                StringValueAttribute[] attributes
                    = (StringValueAttribute[])fi.GetCustomAttributes(typeof(StringValueAttribute), false);

                StringValueAttribute attribute = attributes[0];
                // The comparison is ordinal and case-sensitive, and the first matching member in
                // Enum.GetValues order wins when two members share a string.
                if (attribute.Value.Equals(value)) //If string value beleongs to Enums.
                    return enumValue; // Return the enum value
            }
            // Null means no member carries this string; callers must check before casting to the
            // enum type.
            return null;
        }
    }

}
