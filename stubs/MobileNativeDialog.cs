// Stand-in for the native dialog plug-in and its event dispatcher (UnionAssets.FLE): a dialog stays
// open until the person answers it; the answer is dispatched as "complete".
using System;
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;

namespace UnionAssets.FLE
{
	public class CEvent
	{
		public EventDispatcher dispatcher { get; private set; }
		public object data { get; private set; }
		public CEvent(EventDispatcher dispatcher, object data) { this.dispatcher = dispatcher; this.data = data; }
	}

	public class EventDispatcher
	{
		readonly List<KeyValuePair<string, Action<CEvent>>> listeners = new List<KeyValuePair<string, Action<CEvent>>>();

		public void addEventListener(string eventName, Action<CEvent> listener) { listeners.Add(new KeyValuePair<string, Action<CEvent>>(eventName, listener)); }
		public void removeEventListener(string eventName, Action<CEvent> listener) { listeners.Remove(new KeyValuePair<string, Action<CEvent>>(eventName, listener)); }
		public void clearEvents() { listeners.Clear(); }

		/// <summary>Listeners may remove themselves while it dispatches.</summary>
		protected void dispatch(string eventName, object data)
		{
			foreach (KeyValuePair<string, Action<CEvent>> l in listeners.Where(l => l.Key == eventName).ToArray())
				l.Value(new CEvent(this, data));
		}
	}
}

public enum MNDialogResult { YES, NO }

public class MobileNativeDialog : EventDispatcher
{
	/// <summary>The dialog on screen, if any.</summary>
	public static MobileNativeDialog open { get; private set; }
	public string title { get; private set; }
	public string message { get; private set; }

	public MobileNativeDialog(string title, string message)
	{
		this.title = title;
		this.message = message;
		open = this;
	}

	/// <summary>The person's answer: closes the dialog and dispatches "complete".</summary>
	public void Answer(MNDialogResult result)
	{
		if (open == this) open = null;
		dispatch("complete", result);
	}
}
