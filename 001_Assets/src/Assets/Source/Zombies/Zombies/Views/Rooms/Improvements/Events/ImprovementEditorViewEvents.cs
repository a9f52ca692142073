/*
 * Message-bus events that report an improvement editor view together with a grid cell X, Y and
 * whether that cell is a valid position.
 */
using Zaltanix.Messaging;

namespace Zaltanix.Zombies.Views.Rooms.Improvements.Events
{
	/// <summary>
	/// Shared payload base; the five subclasses add no data, so subscribers tell start drag,
	/// position change, end drag, select and deselect apart by event type alone.
	/// </summary>
	public abstract class ImprovementEditorViewEvent : IMessageBusEvent
	{
		protected ImprovementEditorViewEvent(ImprovementEditorView editorView, int x, int y, bool isPositionValid)
		{
			EditorView = editorView;
			X = x;
			Y = y;
			IsPositionValid = isPositionValid;
		}

		/// <summary>
		/// Private setters are assigned only in the constructor, so an event's values stay fixed
		/// once it is created.
		/// </summary>
		public int X { get; private set; }
		public int Y { get; private set; }
		public bool IsPositionValid { get; private set; }
		public ImprovementEditorView EditorView { get; private set; }
	}

	public class ImprovementEditorViewStartDragEvent : ImprovementEditorViewEvent
	{
		/// <summary>
		/// Each subclass constructor forwards its arguments unchanged to the base.
		/// </summary>
		public ImprovementEditorViewStartDragEvent(ImprovementEditorView editorView, int x, int y, bool isPositionValid) : base(editorView, x, y, isPositionValid){ }
	}

	public class ImprovementEditorViewPositionChangedEvent : ImprovementEditorViewEvent
	{
		public ImprovementEditorViewPositionChangedEvent(ImprovementEditorView editorView, int x, int y, bool isPositionValid) : base(editorView, x, y, isPositionValid){ }
	}

	public class ImprovementEditorViewEndDragEvent : ImprovementEditorViewEvent
	{
		public ImprovementEditorViewEndDragEvent(ImprovementEditorView editorView, int x, int y, bool isPositionValid) : base(editorView, x, y, isPositionValid) { }
	}

	public class ImprovementEditorViewSelectedEvent : ImprovementEditorViewEvent
	{
		public ImprovementEditorViewSelectedEvent(ImprovementEditorView editorView, int x, int y, bool isPositionValid) : base(editorView, x, y, isPositionValid) { }
	}

	public class ImprovementEditorViewDeselectedEvent : ImprovementEditorViewEvent
	{
		public ImprovementEditorViewDeselectedEvent(ImprovementEditorView editorView, int x, int y, bool isPositionValid) : base(editorView, x, y, isPositionValid) { }
	}
}
