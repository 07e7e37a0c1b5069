/*
 * Copies values from a parsed JSON object onto an existing object's fields and properties by
 * reflection, matching each JSON key to a member of the same name. SetObjectFields is the entry
 * point: for every key it looks up a matching field or property, then _setFieldOnObjectWithJSON
 * picks a conversion by the JSON value's type and writes through _setField. Nested objects recurse
 * back into SetObjectFields, reusing the current child or creating one from the member's type.
 * Keys with no matching member, and values the member's type can't take, are skipped without
 * notice, so the target keeps its earlier value.
 */
using System;
using System.Collections;
using System.Reflection;

/// <summary>
/// List of all the limitations and issues of the JSONMapper API:
///  - Only supports the number types byte, sbyte, short, int, long, ushort, uint, ulong, float and double
///  - Does not support enums as values
///  - Does not support char values (not treated as a number)
///  - Does not support flags (obvious, but worth mentioning)
/// </summary>
public class JSONMapper
{
    /// <summary>
    /// Instance and static members are searched, public or not. The SetProperty and GetProperty
    /// flags also make InvokeMember call the setter or getter in _setField and _getField.
    /// </summary>
    protected static BindingFlags SetterBindingFlags = BindingFlags.SetProperty | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
    protected static BindingFlags GetterBindingFlags = BindingFlags.GetProperty | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public JSONMapper() { }

    public static void SetObjectFields(System.Object obj, JSONObject json)
    {
        Type objType = obj.GetType();
        // The member list is read once per object and reused for every key. It also holds methods,
        // constructors and events, which _fieldForNameInMembers filters out.
        MemberInfo[] members = objType.GetMembers(SetterBindingFlags);

        // The bool result of each set is discarded, so a type mismatch leaves that member
        // unchanged and the loop moves on.
        foreach (string key in json.keys)
        {
            MemberInfo memberInfoForKey = _fieldForNameInMembers(key, members);

            if (memberInfoForKey != null)
            {
                _setFieldOnObjectWithJSON(obj, memberInfoForKey, json.GetField(key));
            }
        }
    }

    /// <summary>
    /// Linear, case-sensitive search by exact name. The first field or property with that name
    /// wins, and null means the key has no usable member.
    /// </summary>
    protected static MemberInfo _fieldForNameInMembers(string name, MemberInfo[] members)
    {
        foreach (MemberInfo member in members)
        {
            if (member.Name.Equals(name))
            {
                if (member.MemberType == MemberTypes.Field || member.MemberType == MemberTypes.Property)
                {
                    return member;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Returns true only when a value was written. BOOL needs a Boolean member, NUMBER defers to
    /// the numeric converter, OBJECT recurses, ARRAY updates existing list items and NULL clears
    /// the member.
    /// </summary>
    protected static bool _setFieldOnObjectWithJSON(object obj, MemberInfo field, JSONObject data)
    {
        switch (data.type)
        {
            case JSONObject.Type.BOOL:
                if (_getType(field) != typeof(Boolean))
                {
                    return false;
                }
                else
                {
                    _setField(obj, field, JSONObject.GetBoolean(data));
                    return true;
                }
            case JSONObject.Type.NUMBER:
                return _setNumberFieldOnObjectWithJSON(obj, field, data);
            case JSONObject.Type.STRING:
                // A string sent for a non-string member is parsed as a number: "42" becomes 42 and
                // takes the numeric path, while "abc" makes the method return false. The parsed
                // double is narrowed to float before being wrapped, so only about seven
                // significant digits survive.
                if (_getType(field) != typeof(string))
                {
                    double tmp = 0;
                    if (Double.TryParse(JSONObject.GetString(data), out tmp))
                    {
                        return _setNumberFieldOnObjectWithJSON(obj, field, new JSONObject((float)tmp));
                    }
                    return false;
                }
                else
                {
                    _setField(obj, field, JSONObject.GetString(data));
                    return true;
                }
            case JSONObject.Type.OBJECT:
                // An existing child is updated in place, so its fields that are absent from the
                // JSON keep their current values. Only a null child is replaced, by a new instance
                // that Activator builds with the type's public parameterless constructor.
                object child = _getField(obj, field);
                if (child == null)
                {
                    child = Activator.CreateInstance(_getType(field));
                    _setField(obj, field, child);
                }
                SetObjectFields(child, data);
                return true;
            case JSONObject.Type.ARRAY:
                return _setArrayListFieldOnObjectWithJSON(obj, field, data);
            case JSONObject.Type.NULL:
                _setField(obj, field, null);
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Casts the JSON number to the member's exact numeric type. Casts to integer types truncate
    /// toward zero, so 3.9 written to an int member becomes 3. Any other member type, such as
    /// decimal, returns false.
    /// </summary>
    protected static bool _setNumberFieldOnObjectWithJSON(object obj, MemberInfo field, JSONObject data)
    {
        System.Type memberType = _getType(field);

        if (memberType == typeof(byte))
        {
            _setField(obj, field, (byte)JSONObject.GetNumber(data));
            return true;
        }
        if (memberType == typeof(short))
        {
            _setField(obj, field, (short)JSONObject.GetNumber(data));
            return true;
        }
        if (memberType == typeof(int))
        {
            _setField(obj, field, (int)JSONObject.GetNumber(data));
            return true;
        }
        if (memberType == typeof(long))
        {
            _setField(obj, field, (long)JSONObject.GetNumber(data));
            return true;
        }
        if (memberType == typeof(sbyte))
        {
            _setField(obj, field, (sbyte)JSONObject.GetNumber(data));
            return true;
        }
        if (memberType == typeof(ushort))
        {
            _setField(obj, field, (ushort)JSONObject.GetNumber(data));
            return true;
        }
        if (memberType == typeof(uint))
        {
            _setField(obj, field, (uint)JSONObject.GetNumber(data));
            return true;
        }
        if (memberType == typeof(ulong))
        {
            _setField(obj, field, (ulong)JSONObject.GetNumber(data));
            return true;
        }

        if (memberType == typeof(float))
        {
            _setField(obj, field, (float)JSONObject.GetNumber(data));
            return true;
        }

        if (memberType == typeof(double))
        {
            _setField(obj, field, JSONObject.GetNumber(data));
            return true;
        }
            
        return false;
    }

    /// <summary>
    /// Only ArrayList members are handled, and the list is not rebuilt: its existing elements are
    /// updated in order, each paired with the JSON array entry at the same index.
    /// </summary>
    protected static bool _setArrayListFieldOnObjectWithJSON(object obj, MemberInfo field, JSONObject data)
    {
        if (_getType(field) != typeof(ArrayList))
        {
            return false;
        }
        else
        {
            int j = 0;
            ArrayList objectList = (ArrayList)_getField(obj, field);
            foreach (object dataListObj in objectList)
            {
                // The walk stops at the shorter of the two. With three list items and two JSON
                // entries the third item is left untouched, and JSON entries beyond the list's
                // length are ignored.
                if (j >= data.list.Count)
                {
                    return true;
                }

                // Each entry is cast to JSONObject and mapped onto the matching element through
                // SetObjectFields, so the element's own members are filled by name.
                JSONObject jsonObject = (JSONObject)data.list[j];

                SetObjectFields(dataListObj, jsonObject);
                j++;
            }

            return true;
        }
    }

    /// <summary>
    /// Properties are written by name through InvokeMember on the runtime type, and fields through
    /// FieldInfo.SetValue. Any other member kind is ignored.
    /// </summary>
    protected static void _setField(object obj, MemberInfo member, object arg)
    {
        if (member.MemberType == MemberTypes.Property)
        {
            object[] invokeArgs = { arg };
            obj.GetType().InvokeMember(member.Name, SetterBindingFlags, null, obj, invokeArgs);
        }
        else if (member.MemberType == MemberTypes.Field)
        {
            FieldInfo fieldInfo = (FieldInfo)member;
            fieldInfo.SetValue(obj, arg);
        }
    }

    /// <summary>
    /// Read counterpart of _setField; it returns null for members that are neither fields nor
    /// properties.
    /// </summary>
    protected static object _getField(object obj, MemberInfo member)
    {
        if (member.MemberType == MemberTypes.Property)
        {
            return obj.GetType().InvokeMember(member.Name, GetterBindingFlags, null, obj, null);
        }
        else if (member.MemberType == MemberTypes.Field)
        {
            FieldInfo fieldInfo = (FieldInfo)member;
            return fieldInfo.GetValue(obj);
        }

        return null;
    }

    /// <summary>
    /// Gives the declared type of the field or property, which the setters use to pick a
    /// conversion. It is null for any other member kind.
    /// </summary>
    protected static Type _getType(MemberInfo member)
    {
        if (member.MemberType == MemberTypes.Field)
        {
            return ((FieldInfo)member).FieldType;
        }
        else if (member.MemberType == MemberTypes.Property)
        {
            return ((PropertyInfo)member).PropertyType;
        }

        return null;
    }
}
