using System;
using System.Collections.Generic;

/// <summary>
/// Base of every Tag*: one piece of data an entity carries.
/// </summary>
[Serializable]
public class EntityComponentDefinition
{
}

/// <summary>
/// An entity of the CMS: its id and the tags it carries.
/// </summary>
public class CMSEntity
{
    public string id;
    public List<EntityComponentDefinition> components = new List<EntityComponentDefinition>();

    /// <summary>
    /// Returns the first component that is a T, subclasses included, or null when there is none.
    /// </summary>
    public T Get<T>() where T : EntityComponentDefinition
    {
        foreach (EntityComponentDefinition c in this.components)
        {
            if (c is T t)
            {
                return t;
            }
        }

        return null;
    }

    public bool Is<T>() where T : EntityComponentDefinition
    {
        return this.Get<T>() != null;
    }

    public bool Is<T>(out T t) where T : EntityComponentDefinition
    {
        t = this.Get<T>();
        return t != null;
    }
}
