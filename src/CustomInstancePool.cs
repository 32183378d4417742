/*
 * Keeps reusable objects on a stack. The constructor fills the stack ahead of time. Pop hands out
 * a stored object, or builds a new one through the instantiator when the stack is empty, and Push
 * returns an object to the stack. Every object passes through a resetter on the way out and on the
 * way back. InstancePool fixes that resetter so popped objects get Init and pushed ones get
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class CustomResetInstancePool<T>where T : class
{
    public delegate T Instantiator();

    public delegate void Destructor(T instance);

    public delegate T Resetter(T instance);

    protected readonly Stack<T> m_stack;

    protected readonly Instantiator m_instantiator;

    /// <summary>
    /// Builds size instances up front, and size also sets the stack's initial capacity. These
    /// pre-built instances have not been through the resetter, so each one gets it on its first
    /// Pop.
    /// </summary>
    public CustomResetInstancePool(Instantiator instantiator, int size)
    {
        m_stack = new Stack<T>(size);
        m_instantiator = instantiator;
        for (var i = 0; i < size; i++)
        {
            m_stack.Push(instantiator());
        }
    }

    /// <summary>
    /// The destructor is optional; with null, the stored instances are simply dropped. Instances
    /// that are popped out at the time are not touched, because the pool keeps no record of them.
    /// </summary>
    public void Destroy(Destructor destructor = null)
    {
        foreach (var instance in m_stack)
        {
            if (destructor != null)
            {
                destructor(instance);
            }
        }
        m_stack.Clear();
    }

    /// <summary>
    /// The caller receives the resetter's return value, so a resetter may hand back a different
    /// object. The stack never limits how many instances can exist, since an empty stack just
    /// creates another one.
    /// </summary>
    public T Pop(Resetter resetter)
    {
        var instance = default(T);
        if (m_stack.Any())
        {
            instance = m_stack.Pop();
        }
        else
        {
            instance = m_instantiator();
        }
        return resetter(instance);
    }

    public void Push(T instance, Resetter resetter)
    {
        m_stack.Push(resetter(instance));
    }
}

public class InstancePool<T> : CustomResetInstancePool<T> where T : class, IReservedInstance
{
    /// <summary>
    /// isInit true runs Init (used by Pop), and false runs Dispose (used by Push). A pushed
    /// instance therefore waits in the stack in its disposed state until it is popped and
    /// initialised again.
    /// </summary>
    private Func<T, bool, T> m_resetter = (instance, isInit) =>
    {
        if (isInit)
        {
            instance.Init();
        }
        else
        {
            instance.Dispose();
        }
        return instance;
    };

    public InstancePool(Instantiator instantiator, int size) : base(instantiator, size)
    {

    }

    public T Pop()
    {
        return Pop(reservedInstance => m_resetter(reservedInstance, true));
    }
    public void Push(T instance)
    {
        Push(instance, reservedInstance => m_resetter(reservedInstance, false));
    }
}
