using System;
using System.Collections.Generic;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public class NavigationHistory<T>
		where T: class
	{
		/// <summary>
		/// Default equality uses the type's Equals, so it can be replaced through the constructor
		/// when paths need looser comparison.
		/// </summary>
		private Func<T, T, bool> m_equalsFunction = (T lhs, T rhs) => {
			return EqualityComparer<T>.Default.Equals(lhs, rhs);
		};

		private Stack<T> m_backward = new Stack<T>();
		private Stack<T> m_forward = new Stack<T>();

		private T m_current = null;

		public bool IsForwardable { get { return m_forward.Count > 0; } }
		public bool IsBackwardable { get { return m_backward.Count > 0; } }

		public T Current {
			get { return m_current; }
		}

		public NavigationHistory()
		{

		}

		public NavigationHistory(Func<T, T, bool> equalsFunction)
		{
			m_equalsFunction = equalsFunction;
		}

		/// <summary>
		/// Sets the current path, resets the "future" history
		/// </summary>
		/// <param name="value">new value</param>
		public void SetCurrent(T value)
		{
			// Setting a value equal to the current one changes nothing, so repeated navigation to
			// one place adds no history.
			if (m_equalsFunction(value, m_current) == false)
			{
				// A null current value is not pushed, so the first value never creates a back
				// entry.
				if (m_current != null)
				{
					// enqueue the previous as backward-able
					m_backward.Push(m_current);
					if (IsForwardable)
					{
						// any existing chain of futures is now obsolete
						m_forward.Clear();
					}
				}

				m_current = value;
			}
		}

		/// <summary>
		/// Go forward
		/// </summary>
		public void Forward()
		{
			if (IsForwardable)
			{
				// Moving forward pushes the current value onto the back stack so that Backward can
				// return to it.
				m_backward.Push(m_current);
				m_current = m_forward.Pop();
			}
		}

		/// <summary>
		/// Go backward
		/// </summary>
		public void Backward()
		{
			if (IsBackwardable)
			{
				// Mirrors Forward: the current value is saved on the forward stack before the back
				// stack is popped.
				m_forward.Push(m_current);
				m_current = m_backward.Pop();
			}
		}
	}
}
