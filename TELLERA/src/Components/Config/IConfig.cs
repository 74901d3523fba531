/*
 * Declares a settings store grouped by component name. Named values are read singly with an
 * optional default or in batches, typed or as objects, and whole objects are saved and loaded by
 * type, with or without an id. Values, objects or whole components can be deleted, and stored
 * object and value names listed.
 */
using System;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Collections.Generic;


namespace TELLERA.Components.Config
{
    /// <summary>
    /// With no access modifier this interface is internal, visible only inside its own assembly.
    /// </summary>
    interface IConfig
    {
        Dictionary<string, T> GetValues<T>(string component, List<string> keys);
        Dictionary<string, Object> GetValues(string component, List<string> keys);
        void SetValues<T>(string component, Dictionary<string, T> values);
        void SetValue<T>(string component, string key, T value);

        T GetValue<T>(string component, string key);
        T GetValue<T>(string component, string key, T defaultValue);
        T LoadObject<T>(string component, Type type);

        T LoadObject<T>(string component, string id, Type type);
        void SaveObject(string component, object obj, Type type);

        void SaveObject(string component, string id, object obj, Type type);
        void DeleteValue(string component, string key);

        void DeleteObject(string component);
        void DeleteObject(string component, string id);

        void DeleteComponent(string component);
        List<string> ListObjects(string component);

        List<string> ListValueNames(string component);
    }
}
