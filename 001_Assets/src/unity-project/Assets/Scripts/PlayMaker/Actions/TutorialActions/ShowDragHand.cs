/*
 * Animates the tutorial hand dragging between two points. Each endpoint comes from the first
 * source that is set: a Transform, then a named scene object, then a base-camp grid cell, then a
 * raw vector. Transforms and named objects are mapped into the hand widget's local space, and grid
 * cells go through world space to UI coordinates. The results feed HandWidget.DragLocal.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using TooltipAttribute = HutongGames.PlayMaker.TooltipAttribute;

namespace Zaltanix.Zombies.Actions
{
	[ActionCategory("Tutorial")]
	[Tooltip("Show the tutorial hand doing drag movement")]
	public class ShowDragHand : FsmStateAction
	{
		public Transform startPositionTransform;
		public FsmString startPositionObjectName;
		public FsmVector2 startGridPosition;
		public FsmVector3 startPosition;
		public Transform endPositionTransform;
		public FsmString endPositionObjectName;
		public FsmVector2 endGridPosition;
		public FsmVector3 endPosition;
		public FsmFloat duration;

		public override void OnEnter()
		{
			Controllers.Tutorial.TutorialController controller = Owner.GetComponent<Controllers.Tutorial.TutorialController>();
			UI.Widgets.HandWidget handWidget = controller.TutorialHandWidget;
			Vector3 originPosition;

			if (startPositionTransform != null)
			{
				originPosition = handWidget.transform.InverseTransformPoint(startPositionTransform.position);
			}
			else if (!string.IsNullOrEmpty(startPositionObjectName.Value))
			{
				// GameObject.Find looks up an active object by that name, so the object must exist
				// when the state is entered.
				originPosition = handWidget.transform.InverseTransformPoint(GameObject.Find(startPositionObjectName.Value).transform.position);
			}
			else if (startGridPosition.Value.x >= 0 && startGridPosition.Value.y >= 0)
			{
				// A grid position counts as set only when both coordinates are 0 or more, so (-1,
				// -1) falls through to startPosition.
				Views.BaseCamps.BaseCampView view = controller.baseCampController.View;
				// The grid cell becomes a world position, then a UI position, through the base
				// camp view's converters.
				Vector3 worldPosition = view.mouseToGrid.ConvertToWorldPosition(startGridPosition.Value);
				originPosition = view.mouseToUi.ConvertFromWorldToUI(worldPosition);
			}
			else
			{
				originPosition = startPosition.Value;
			}

			Vector3 endPoint;
			if (endPositionTransform != null)
			{
				endPoint = handWidget.transform.InverseTransformPoint(endPositionTransform.position);
			}
			else if (!string.IsNullOrEmpty(endPositionObjectName.Value))
			{
				endPoint = handWidget.transform.InverseTransformPoint(GameObject.Find(endPositionObjectName.Value).transform.position);
			}
			else if (endGridPosition.Value.x >= 0 && endGridPosition.Value.y >= 0)
			{
				Views.BaseCamps.BaseCampView view = controller.baseCampController.View;
				Vector3 worldPosition = view.mouseToGrid.ConvertToWorldPosition(endGridPosition.Value);
				endPoint = view.mouseToUi.ConvertFromWorldToUI(worldPosition);
			}
			else
			{
				endPoint = endPosition.Value;
			}

			// duration is passed through unchanged, and the action finishes right after the drag
			// starts.
			handWidget.DragLocal(originPosition, endPoint, duration.Value);
			Finish();
		}
	}
}
