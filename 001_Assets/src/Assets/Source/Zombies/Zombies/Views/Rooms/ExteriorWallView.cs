/*
 * Draws the wall pieces around an exterior wall cell of the base camp by asking the camp model
 * which neighbouring cells hold built rooms. Show stores the cell position, then UpdateWalls
 * returns every held piece to its pool and runs six Update methods. Each Update method tests one
 * neighbour pattern and either takes a piece from the horizontal or vertical pool or gives it
 * back. The six public fields hold the pieces currently shown and are what the Hide methods free
 * later. Of the four top pieces at most one can be shown at a time, because their neighbour tests
 * exclude one another.
 */
using Zaltanix.Zombies.Controllers.BaseCamps;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Utils.Data;
using Zaltanix.Zombies.Utils;
using UnityEngine;
using Zenject;

namespace Zaltanix.Zombies.Views.Rooms
{
	public class ExteriorWallView : RoomView
	{
		/// <summary>
		/// Pool for the two side pieces; each piece is freed under the same key string it was
		/// provided with.
		/// </summary>
		[Inject(Id = "exteriorWallHorizontalPool")]
		private PoolByType _horizontalPiecesPool;

		/// <summary>
		/// Pool for the four top pieces, used with the keys top_left, top_right, top_middle and
		/// top_single.
		/// </summary>
		[Inject(Id = "exteriorWallVerticalPool")]
		private PoolByType _verticalPiecesPool;

		[Inject]
		private BaseCampController _baseCampController;

		/// <summary>
		/// Cell of this wall, set in Show and read by every neighbour test, so UpdateWalls tests
		/// around (0,0) if it is called before Show.
		/// </summary>
		private Vector2 _position;

		/// <summary>
		/// Each of these fields holds the pooled piece now shown, or null when none is shown.
		/// </summary>
		public GameObject rightWall;
		public GameObject leftWall;
		public GameObject topLeftWall;
		public GameObject topRightWall;
		public GameObject topMiddleWall;
		public GameObject topSingleWall;

		protected override void Show(RoomModel model)
		{
			// Other room models are ignored, leaving the position and any shown pieces unchanged.
			if (!(model is ExteriorWall))
			{
				return;
			}

			_position = new Vector2(model.X, model.Y);
			UpdateWalls();
		}

		public override void Clean()
		{
			CleanWalls();
		}

		public void UpdateWalls()
		{
			// Clearing first hands held pieces back to their pools before the neighbour tests
			// decide afresh which ones to provide.
			CleanWalls();
			UpdateRightWall();
			UpdateLeftWall();
			UpdateTopLeftWall();
			UpdateTopRightWall();
			UpdateTopMiddleWall();
			UpdateTopSingletWall();
		}

		public void CleanWalls()
		{
			HideRightWall();
			HideLeftWall();
			HideTopLeftWall();
			HideTopRightWall();
			HideTopMiddleWall();
			HideTopSingleWall();
		}

		public void ShowLeftWall()
		{
			rightWall = _horizontalPiecesPool.Provide("right");
			// The piece is parented to this view and placed exactly at its position, so any offset
			// the piece needs comes from the piece itself.
			rightWall.transform.SetParent(transform);
			rightWall.transform.position = transform.position;
		}

		public void HideLeftWall()
		{
			// The field is cleared only when the pool accepts the piece; otherwise it keeps the
			// reference.
			if (rightWall != null && _horizontalPiecesPool.Free("right", rightWall))
			{
				rightWall = null;
			}
		}

		public void UpdateLeftWall()
		{
			if (HasToShowLeftWall())
			{
				ShowLeftWall();
			}
			else
			{
				HideLeftWall();
			}
		}

		public void ShowRightWall()
		{
			leftWall = _horizontalPiecesPool.Provide("left");
			leftWall.transform.SetParent(transform);
			leftWall.transform.position = transform.position;
		}

		public void HideRightWall()
		{
			if (leftWall != null && _horizontalPiecesPool.Free("left", leftWall))
			{
				leftWall = null;
			}
		}

		public void UpdateRightWall()
		{
			if (HasToShowRightWall())
			{
				ShowRightWall();
			}
			else
			{
				HideRightWall();
			}
		}

		public void ShowTopLeftWall()
		{
			topLeftWall = _verticalPiecesPool.Provide("top_left");
			topLeftWall.transform.SetParent(transform);
			topLeftWall.transform.position = transform.position;
		}

		public void HideTopLeftWall()
		{
			if (topLeftWall != null && _verticalPiecesPool.Free("top_left", topLeftWall))
			{
				topLeftWall = null;
			}
		}

		public void UpdateTopLeftWall()
		{
			if (HasToShowBottomLeftWall())
			{
				ShowTopLeftWall();
			}
			else
			{
				HideTopLeftWall();
			}
		}

		public void ShowTopRightWall()
		{
			topRightWall = _verticalPiecesPool.Provide("top_right");
			topRightWall.transform.SetParent(transform);
			topRightWall.transform.position = transform.position;
		}

		public void HideTopRightWall()
		{
			if (topRightWall != null && _verticalPiecesPool.Free("top_right", topRightWall))
			{
				topRightWall = null;
			}
		}

		public void UpdateTopRightWall()
		{
			if (HasToShowBottomRightWall())
			{
				ShowTopRightWall();
			}
			else
			{
				HideTopRightWall();
			}
		}

		public void ShowTopMiddleWall()
		{
			topMiddleWall = _verticalPiecesPool.Provide("top_middle");
			topMiddleWall.transform.SetParent(transform);
			topMiddleWall.transform.position = transform.position;
		}

		public void HideTopMiddleWall()
		{
			if (topMiddleWall != null && _verticalPiecesPool.Free("top_middle", topMiddleWall))
			{
				topMiddleWall = null;
			}
		}

		public void UpdateTopMiddleWall()
		{
			if (HasToShowBottomMiddleWall())
			{
				ShowTopMiddleWall();
			}
			else
			{
				HideTopMiddleWall();
			}
		}

		public void ShowTopSingleWall()
		{
			topSingleWall = _verticalPiecesPool.Provide("top_single");
			topSingleWall.transform.SetParent(transform);
			topSingleWall.transform.position = transform.position;
		}

		public void HideTopSingleWall()
		{
			if (topSingleWall != null && _verticalPiecesPool.Free("top_single", topSingleWall))
			{
				topSingleWall = null;
			}
		}

		public void UpdateTopSingletWall()
		{
			if (HasToShowBottomSingleWall())
			{
				ShowTopSingleWall();
			}
			else
			{
				HideTopSingleWall();
			}
		}

		/// <summary>
		/// A side piece needs a built room in the neighbouring cell that is not an Orchard; empty
		/// cells, exterior walls and invisible rooms all give false through HasRoom.
		/// </summary>
		private bool HasToShowLeftWall()
		{
			if (!HasRoom(_position.Left()))
			{
				return false;
			}

			if (HasOrchard(_position.Left()))
			{
				return false;
			}

			return true;
		}

		private bool HasToShowRightWall()
		{
			if (!HasRoom(_position.Right()))
			{
				return false;
			}

			if (HasOrchard(_position.Right()))
			{
				return false;
			}

			return true;
		}

		private bool HasToShowBottomWall()
		{
			// Example: with GroundLevel 2, a wall at y 3 passes, while a wall at y 2 returns
			// false, so walls at or below ground level never get a top piece.
			var hasLowerGroundLevel = _position.y > _baseCampController.View.Model.GroundLevel;
			if (!hasLowerGroundLevel)
			{
				return false;
			}

			// Unlike HasRoom, any non-null room below counts here, including exterior walls and
			// invisible rooms; only an Orchard or an empty cell fails.
			var building = _baseCampController.View.Model.GetRoom(_position.Bottom());
			if (building is Orchard)
			{
				return false;
			}

			if (building == null)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Matches when the room below is present, the left column is empty at this row and the row
		/// below, and the cell below-right holds a built room; HasToShowBottomRightWall is its
		/// mirror.
		/// </summary>
		private bool HasToShowBottomLeftWall()
		{
			if (!HasToShowBottomWall())
			{
				return false;
			}

			if (HasRoom(_position.Left().Bottom()))
			{
				return false;
			}

			if (HasRoom(_position.Left()))
			{
				return false;
			}

			if (!HasRoom(_position.Right().Bottom()))
			{
				return false;
			}

			return true;
		}

		private bool HasToShowBottomRightWall()
		{
			if (!HasToShowBottomWall())
			{
				return false;
			}

			if (HasRoom(_position.Right().Bottom()))
			{
				return false;
			}

			if (HasRoom(_position.Right()))
			{
				return false;
			}

			if (!HasRoom(_position.Left().Bottom()))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Matches when built rooms sit both below-left and below-right.
		/// </summary>
		private bool HasToShowBottomMiddleWall()
		{
			if (!HasToShowBottomWall())
			{
				return false;
			}

			if (!HasRoom(_position.Left().Bottom()))
			{
				return false;
			}

			if (!HasRoom(_position.Right().Bottom()))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Matches when all four side cells, on this row and the row below, lack built rooms.
		/// </summary>
		private bool HasToShowBottomSingleWall()
		{
			if (!HasToShowBottomWall())
			{
				return false;
			}

			if (HasRoom(_position.Left()))
			{
				return false;
			}

			if (HasRoom(_position.Right()))
			{
				return false;
			}

			if (HasRoom(_position.Left().Bottom()))
			{
				return false;
			}

			if (HasRoom(_position.Right().Bottom()))
			{
				return false;
			}

			return true;
		}

		private bool HasRoom(Vector2 position)
		{
			// The coordinates are cast to int, which truncates toward zero.
			return HasBuiltRoom((int) position.x, (int) position.y);
		}

		private bool HasOrchard(Vector2 position)
		{
			if (!HasRoom(position))
			{
				return false;
			}

			// Reads the room again to test its type, because HasRoom returns only a bool.
			var currentCampRoom = _baseCampController.View.Model.GetRoom((int) position.x, (int) position.y);
			if (currentCampRoom == null)
			{
				return false;
			}

			if (!(currentCampRoom is Orchard))
			{
				return false;
			}

			return true;
		}

		private bool HasBuiltRoom(int x, int y)
		{
			var currentCampRoom = _baseCampController.View.Model.GetRoom(x, y);

			var roomExists = currentCampRoom != null;
			// Exterior walls and invisible room models fill cells without counting as built rooms,
			// so a wall next to another wall gets no side piece.
			var isInvisibleRoom = currentCampRoom is ExteriorWall;
			var isInvisibleRoom2 = currentCampRoom is InvisibleRoomModel;

			return roomExists && !isInvisibleRoom && !isInvisibleRoom2;
		}
	}
}
