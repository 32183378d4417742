using System;
using System.Collections.Generic;

namespace AsyncOperationLoader
{
    /// <summary>
    /// A step that waits for the steps added to it: Start starts them, and once every one has
    /// called Complete this step's own action runs; that action calls Complete when it is done,
    /// which in turn tells the step it was added to.
    /// </summary>
    public class SynchronizingObject
    {
        private readonly Action<SynchronizingObject> m_action;
        private readonly List<SynchronizingObject> m_children = new List<SynchronizingObject>();
        private SynchronizingObject m_parent;
        private int m_pending;
        private bool m_started;

        public bool IsCompleted { get; private set; }

        public SynchronizingObject(Action<SynchronizingObject> action)
        {
            m_action = action;
        }

        public void Add(SynchronizingObject child)
        {
            child.m_parent = this;
            m_children.Add(child);
        }

        public void Start()
        {
            if (m_started) return;
            m_started = true;
            m_pending = m_children.Count;
            if (m_pending == 0)
            {
                Run();
                return;
            }
            foreach (var child in m_children.ToArray())
            {
                child.Start();
            }
        }

        public void Complete()
        {
            if (IsCompleted) return;
            IsCompleted = true;
            m_parent?.OnChildCompleted();
        }

        private void OnChildCompleted()
        {
            if (--m_pending == 0) Run();
        }

        private void Run()
        {
            if (m_action != null) m_action(this);
            else Complete();
        }
    }
}
