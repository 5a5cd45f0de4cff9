namespace TelneVo.Extensions.RunScript2
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	/// <summary>
	/// Which sequences of a StdIOBuffer a call reads or clears; OutAndErr and All combine them.
	/// </summary>
	[Flags]
	public enum StdIOBufferType
	{
		In = 1,
		Out = 2,
		Err = 4,
		OutAndErr = Out | Err,
		All = In | Out | Err,
	}

	/// <summary>
	/// The stdin, stdout and stderr elements in the order they came. Setting In, Out or Err appends
	/// the given elements to that sequence and raises ElementAppended for each.
	/// </summary>
	public class StdIOBuffer
	{
		private readonly List<KeyValuePair<StdIOBufferType, string>> m_Elements = new List<KeyValuePair<StdIOBufferType, string>>();

		public event Action<StdIOBufferType, string> ElementAppended;
		public event EventHandler Cleared;

		public string[] In { set => this.append(StdIOBufferType.In, value); }
		public string[] Out { set => this.append(StdIOBufferType.Out, value); }
		public string[] Err { set => this.append(StdIOBufferType.Err, value); }

		private void append(StdIOBufferType type, string[] elements)
		{
			foreach (string i in elements)
			{
				this.m_Elements.Add(new KeyValuePair<StdIOBufferType, string>(type, i));
				this.ElementAppended?.Invoke(type, i);
			}
		}

		/// <summary>
		/// The elements of the given sequences in the order they came, each with its own type.
		/// </summary>
		public IEnumerable<KeyValuePair<StdIOBufferType, string>> ElementsWithType(StdIOBufferType type)
		{
			return this.m_Elements.Where(i => (i.Key & type) != 0);
		}

		public void Clear(StdIOBufferType type)
		{
			this.m_Elements.RemoveAll(i => (i.Key & type) != 0);
			this.Cleared?.Invoke(this, EventArgs.Empty);
		}

		public int CountElements(StdIOBufferType type)
		{
			return this.ElementsWithType(type).Count();
		}

		/// <summary>
		/// The index-th element of the given sequences, counted from the last one when fromLast is
		/// set (index 0 is then the latest).
		/// </summary>
		public string ElementAt(StdIOBufferType type, int index, bool fromLast)
		{
			List<string> elements = this.ElementsWithType(type).Select(i => i.Value).ToList();
			return elements[fromLast ? elements.Count - 1 - index : index];
		}
	}
}
