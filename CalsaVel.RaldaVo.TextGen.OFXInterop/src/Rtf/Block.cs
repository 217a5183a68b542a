/*
 * Holds the parsed rich text as a three-level tree: a Block is an ordered list of Lines, a Line is
 * an ordered list of Spans, and each Span pairs a text run with one TextState.
 */
using System;
using System.Collections.Generic;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop.Rtf
{
	public class Span
	{
		public Span()
		{
		}

		public TextState State { get; set; }

		public string Text { get; set; }
	}

	public class Line
	{
		public Line()
		{
		}

		public int Count
		{
			get{ return m_items.Count; }
		}

		public Span this[int idx]
		{
			get{ return m_items[idx]; }
		}

		public void Add(Span item)
		{
			m_items.Add(item);
		}

		/// <summary>
		/// This returns the live list rather than a copy, so callers can remove or replace spans in
		/// place.
		/// </summary>
		public List<Span> Spans
		{
			get{ return m_items; }
		}

		private List<Span> m_items = new List<Span>();
	}

	public class Block
	{
		public Block()
		{
		}

		public int Count
		{
			get{ return m_items.Count; }
		}

		public Line this[int idx]
		{
			get{ return m_items[idx]; }
		}

		public void Add(Line item)
		{
			m_items.Add(item);
		}

		/// <summary>
		/// This returns the live list, so callers can remove lines in place.
		/// </summary>
		public List<Line> Lines
		{
			get{ return m_items; }
		}

		private List<Line> m_items = new List<Line>();
	}
}
