/*
 * Builds and maintains an A* point graph over a grid of base-camp sectors, and hands out standing
 * spots around its nodes. Each sector gets three point nodes in a row and a 4 by 3 grid of
 * movement pivots. SetInitialGrid allocates these slots and queues node creation through
 * AstarPath.RegisterSafeUpdate, and IsGridCreated is set once that work runs.
 * ConfigureGridAfterRoomsSetting locks every node, assigns node types from the base camp's rooms
 * and reachability, and queues ConnectAllPointNodes; that method links unlocked neighbours, then
 * threads extra nodes along each stairs view's movement pivots, raising AllRoomsReady when the
 * last stairs callback finishes. Initialize must run first and SetCurrentPointGraph must succeed
 * before the queued work runs, since the later passes read the values both supply. The climb,
 * breach and dig skills change node types at runtime and reconnect the affected nodes directly,
 * while GetAvailablePivot and the release methods track which pivots are taken.
 */
using System;
using System.Collections.Generic;

using Zaltanix.Frameworks.MVC;
using Zaltanix.Zombies.Model.Rooms;
using Zaltanix.Zombies.Model.Rooms.Sectors;
using Zaltanix.Zombies.Model.Rooms.Connections;
using Zaltanix.Zombies.Controllers.Rooms;
using Zaltanix.Zombies.Model.BaseCamps;
using Zaltanix.Zombies.Model.Pathfinder;
using Zaltanix.Zombies.Views;
using Zaltanix.Zombies.Views.Rooms;

using Pathfinding;

using UnityEngine;

namespace Zaltanix.Zombies.Controllers.Pathfinder
{
	/// <summary>
	/// Sections live in PathfinderData.PointNodeGrid as [width, height], where width counts sectors
	/// along x and height counts floors. A sector at (w, h) spans SectorDimensions.x centred on x =
	/// w * SectorDimensions.x, and its floor sits at y = h * SectorDimensions.y.
	/// </summary>
	public class PathfinderController : MonoController<PathfinderData, PathfinderView>
	{
		[Zenject.Inject]
		protected RoomController RoomsController;
		/// <summary>
		/// Multiplied by a floor index to give edge costs, so every link on the ground floor (index
		/// 0) costs nothing and higher floors cost more; with 5, a link on floor 2 costs 10.
		/// </summary>
		[SerializeField] private int _nodeCostPerFloor = 5;
		/// <summary>
		/// Number of pivot columns along x per sector. Node col is given pivot indexes col*z
		/// through col*z + 2z - 1, so this value must be at least NumberOfNodesPerSection + 1 for
		/// the last node's indexes to stay inside the pivot list; the default of 4 fits 3 nodes.
		/// </summary>
		[SerializeField] private int _xAxisGridAmount = 4;
		/// <summary>
		/// Number of pivot rows along z per sector, spaced UnitGridSize apart and centred on
		/// NodeZDepth; with 3 rows they sit at NodeZDepth + 1, NodeZDepth and NodeZDepth - 1.
		/// </summary>
		[SerializeField] private int _zAxisGridAmount = 3;

		/// <summary>
		/// Height added above each floor's base y, for both point nodes and movement pivots, when
		/// the grid is first built.
		/// </summary>
		[SerializeField]
		private float _nodeYAxisOffset = 0.25f;
		//Offset the nodes to prevent Physics.Raycast collision while the player tries to go through doors/destroyed walls/new passages
		private float _roomNodeYAxisOffset = 0.06f;

		// Actual NodeZDepth is this one as Point Graphs are forced to be at Y=0 only, 0,0,0 must be an actual PointNode
		public float NodeZDepth;

		/// <summary>
		/// Used as a pending counter. SetStairsConnections adds one entry per stairs view it queues
		/// work for, each finished callback removes one, and AllRoomsReady turns true when the list
		/// is empty.
		/// </summary>
		private List<bool> _isRoomConfigurationReadyList;

		/// <summary>
		/// Spacing between the point nodes of one sector, SectorDimensions.x /
		/// NumberOfNodesPerSection. It is set when the nodes are built and later used to bucket
		/// offsets in GetNodePositionByCoordAndDirection.
		/// </summary>
		private float _nodeHorizontalOffset;

		public float NodeYAxisOffset {
			get { return _nodeYAxisOffset; }
		}

		public int UnitGridSize { get; private set; }
		public int NumberOfNodesPerSection { get; private set; }
		public PointGraph CurrentPointGraph { get; private set; }
		/// <summary>
		/// Set from inside the queued callback, so it becomes true only once the point nodes exist
		/// in the graph.
		/// </summary>
		public bool IsGridCreated { get; private set; }
		public bool AllRoomsReady { get; private set; }
		public Vector2 SectorDimensions { get; private set; }
		/// <summary>
		/// Extra graph nodes placed on stairs movement pivots. They are kept across
		/// reconfigurations, so later runs move and reuse them instead of adding new graph nodes
		/// each time.
		/// </summary>
		public List<PointNode> CachedMiddleNodes { get; private set; }

		protected override PathfinderView ProvideView()
		{
			var view = base.ProvideView();
			// Gives the view a back-reference to this controller before the view is returned.
			view.PathfinderController = this;
			return view;
		}

		public override void Initialize()
		{
			base.Initialize();
			// SetInitialGrid and every index decode read these values, so Initialize must run
			// before any of them.
			NumberOfNodesPerSection = 3;
			UnitGridSize = 1;
			IsGridCreated = false;
			AllRoomsReady = false;
			_isRoomConfigurationReadyList = new List<bool>();
		}

		public bool SetCurrentPointGraph()
		{
			// Only the first graph of AstarPath.active is used. If it is not a PointGraph, the
			// cast yields null and the caller gets false.
			CurrentPointGraph = AstarPath.active.graphs[0] as PointGraph;
			if (CurrentPointGraph == null)
			{
				Debug.LogError("Current graph is not a PointGraph!");
				return false;
			}
			return true;
		}

		public void SetInitialGrid(PathfinderData pathfinder, Vector2 dimensions)
		{
			SectorDimensions = dimensions;
			// Resets the stairs pending counter for a fresh layout.
			_isRoomConfigurationReadyList.Clear();
			for (int width = 0; width < pathfinder.Width; width++)
			{
				for (int height = 0; height < pathfinder.Height; height++)
				{
					// Each section starts with NumberOfNodesPerSection null node slots and x*z
					// null pivot slots. They stay null until the queued callback in
					// CreateInitialNodesInGrid fills them; ConfigureGridAfterRoomsSetting logs and
					// skips any node that is still null.
					pathfinder.PointNodeGrid[width, height] = new PointNodeSection(
						new List<PointNodeData>(new PointNodeData[NumberOfNodesPerSection]),
						new List<MovementGridPivot>(new MovementGridPivot[_xAxisGridAmount * _zAxisGridAmount])
					);
				}
			}
			CreateInitialNodesInGrid(pathfinder);
		}

		private void CreateInitialNodesInGrid(PathfinderData pathfinder)
		{
			CachedMiddleNodes = new List<PointNode>();

			_nodeHorizontalOffset = SectorDimensions.x / NumberOfNodesPerSection;
			// Z of the first pivot row: NodeZDepth plus half the span of the rows. With 3 rows and
			// UnitGridSize 1 this is NodeZDepth + 1, and each following row steps back by one
			// unit.
			float zDepthPivot = NodeZDepth + (_zAxisGridAmount - 1) * UnitGridSize / 2f;
			float currentZPivot;

			//Register work for next scan cicle
			AstarPath.RegisterSafeUpdate(() =>
			{
				// Sections are visited floor by floor and left to right within a floor, the same
				// order as the flat index (height * Width + width) * NumberOfNodesPerSection + col
				// that the index decoders below use.
				for (int height = 0; height < pathfinder.Height; height++)
				{
					for (int width = 0; width < pathfinder.Width; width++)
					{
						var posSectorAdd = Vector3.right * width * SectorDimensions.x +
											Vector3.up * height * SectorDimensions.y;
						// Holds the x of the first pivot column, half a grid unit inside the
						// sector's left edge. With SectorDimensions.x 6 at width 0 it is -3 + 0.5
						// = -2.5, and the other columns follow at -1.5, -0.5 and 0.5.
						float movePointNodeZDepth = posSectorAdd.x - SectorDimensions.x / 2 + UnitGridSize / 2f;
						//Avoid collision issues by offsetting
						float currentNodeYAxisDepth = posSectorAdd.y + _nodeYAxisOffset;
						int idx;

						for (int i = 0; i < _xAxisGridAmount; i++)
						{
							currentZPivot = zDepthPivot;

							for (int j = 0; j < _zAxisGridAmount; j++)
							{
								// Pivots are numbered column by column, so indexes 0-2 are the
								// three z rows of the leftmost column, 3-5 the next column, and so
								// on.
								idx = i * _zAxisGridAmount + j;
								pathfinder.PointNodeGrid[width, height].MovementGridPivots[idx] = new MovementGridPivot(
									new Vector3(movePointNodeZDepth, currentNodeYAxisDepth, currentZPivot),
									idx
								);
								currentZPivot -= UnitGridSize;
							}
							movePointNodeZDepth += UnitGridSize;
						}

						// The first node sits half a spacing in from the left edge, so nodes land
						// at the centres of the sector's thirds; with width 6 the spacing is 2 and
						// the nodes fall at x -2, 0 and 2 around the sector centre.
						var pointNodeZDepth = posSectorAdd.x - SectorDimensions.x / 2 + _nodeHorizontalOffset / 2;
						Vector3 posNode = new Vector3(pointNodeZDepth, currentNodeYAxisDepth, NodeZDepth);

						for (int col = 0; col < NumberOfNodesPerSection; col++)
						{
							// Every node starts Locked; ConfigureGridAfterRoomsSetting later
							// decides which ones open up.
							pathfinder.PointNodeGrid[width, height].PointNodes[col] = new PointNodeData(
								CurrentPointGraph.AddNode((Int3)posNode),
								INodeType.Locked,
								posNode
							);

							posNode.x += _nodeHorizontalOffset;

							// Each node owns two pivot columns, and neighbouring nodes in a
							// section share one. With the default 4x3 grid, node 0 gets indexes
							// 0-5, node 1 gets 3-8 and node 2 gets 6-11.
							for (int i = col * _zAxisGridAmount; i < col * _zAxisGridAmount + _zAxisGridAmount * 2; i++)
							{
								pathfinder.PointNodeGrid[width, height].PointNodes[col].MovementGridIndexes.Add(i);
							}
						}
					}
				}
				IsGridCreated = true;
			});
		}

		/* Now that the rooms are set, we can set the pathfinder's grid */
		public void ConfigureGridAfterRoomsSetting(PathfinderData pathfinder, BaseCamp baseCamp)
		{
			// Cleared first so that callers wait for the new stairs callbacks; it is set again
			// only by SetStairsConnections.
			AllRoomsReady = false;
			// Every graph node, reused stairs nodes included, loses its links and becomes
			// unwalkable. ConnectNode later re-enables only non-Locked section nodes, and the
			// stairs pass re-enables its own nodes.
			for (int i = 0; i < CurrentPointGraph.nodes.Length; i++)
			{
				if (CurrentPointGraph.nodes[i] != null)
				{
					CurrentPointGraph.nodes[i].ClearConnections(true);
					CurrentPointGraph.nodes[i].Walkable = false;
				}
			}
			// The loops use the base camp's size but index pathfinder.PointNodeGrid, so both grids
			// must have the same dimensions.
			for (int height = 0; height < baseCamp.Height; height++)
			{
				for (int width = 0; width < baseCamp.Width; width++)
				{
					//Setting Rooftops and Horizontal Nodes
					for (int col = 0; col < NumberOfNodesPerSection; col++)
					{
						PointNodeSection nodeSection = pathfinder.PointNodeGrid[width, height];
						PointNodeData node = nodeSection.PointNodes[col];
						
						// A slot is still null if the queued creation callback has not run yet.
						if (node == null)
						{
							Debug.LogError("Point #" + col + " at " + width + "," + height + " is null");
							continue;
						}

						//Node Position
						if (baseCamp.HasRoom(width, height))
						{
							// Only the graph node is lifted, to the pivot row height plus
							// _roomNodeYAxisOffset. Because pivotPos is a copy, node.PointPosition
							// keeps its original value. Basing the height on the pivot also keeps
							// repeated calls from stacking the offset.
							var pivotPos = node.PointPosition;
							pivotPos.y = nodeSection.MovementGridPivots[col].Position.y + _roomNodeYAxisOffset;
							node.PointNode.SetPosition((Int3)pivotPos);
						}

						//Node Type
						node.NodeType = INodeType.Locked;

						//Release Node Pivots
						ReleaseAllPivots(pathfinder.PointNodeGrid[width, height].PointNodes[col].PointNode.NodeIndex - 1);
					}

					// In a reachable sector all three nodes become Horizontal. Then, only when a
					// Left connection exists, the middle node is upgraded for stairs above
					// (Vertical) or stairs below (VerticalDown); Bottom wins when both are stairs.
					if (baseCamp.IsReachable(width, height))
					{
						//Set Horizontal Node
						for (int col = 0; col < NumberOfNodesPerSection; col++)
						{
							pathfinder.PointNodeGrid[width, height].PointNodes[col].NodeType = INodeType.Horizontal;
						}

						//Connect Stairs
						Sector sector = baseCamp.GetSector(width, height);
						Connection connection = sector.GetConnection(Connection.EPosition.Left);
						if (connection == null)
							continue;
						connection = sector.GetConnection(Connection.EPosition.Top);
						if (connection.Type == Connection.EType.Stairs)
						{
							pathfinder.PointNodeGrid[sector.X, sector.Y].PointNodes[1].NodeType =
								INodeType.Vertical;
						}
						connection = sector.GetConnection(Connection.EPosition.Bottom);
						if (connection.Type == Connection.EType.Stairs)
						{
							pathfinder.PointNodeGrid[sector.X, sector.Y].PointNodes[1].NodeType =
								INodeType.VerticalDown;
						}
					}
				}
			}

			//Apply changes to grid
			ConnectAllPointNodes(pathfinder, baseCamp);
		}

		private void ConnectAllPointNodes(PathfinderData pathfinder, BaseCamp baseCamp)
		{
			//Register work for next scan cicle
			AstarPath.RegisterSafeUpdate(() =>
			{
				for (int height = 0; height < pathfinder.Height; height++)
				{
					for (int width = 0; width < pathfinder.Width; width++)
					{
						var sectorCoords = new Vector2(-1, -1);
						RoomModel room = baseCamp.GetRoom(width, height);
						if (room != null)
						{
							sectorCoords.x = room.X;
							sectorCoords.y = room.Y;
						}

						for (int nodeOffset = 0; nodeOffset < NumberOfNodesPerSection; nodeOffset++)
						{
							// Vertical linking is off here, so floors meet only through the stairs
							// node chains added afterwards in the same callback.
							ConnectNode(pathfinder, width, height, nodeOffset, false);
						}
					}
				}
				//Set stairs connections
				SetStairsConnections(baseCamp, pathfinder);
			});
		}

		/// <summary>
		/// Makes one section node walkable and links it both ways to eligible neighbours; Locked
		/// nodes are left untouched and unwalkable. Every link costs _nodeCostPerFloor times the
		/// floor index of the node it leaves from.
		/// </summary>
		private void ConnectNode(PathfinderData pathfinder, int sectionX, int sectionY, int nodeOffset,
			bool checkVertical = true)
		{
			INodeType currentNodeType = pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].NodeType;
			if (currentNodeType == INodeType.Locked)
				return;
			
			pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode.Walkable = true;

			//Connect Vertical Node
			if (checkVertical)
			{
				// A VerticalDown node links to the same column one floor down when that node is
				// not Locked. With cost 5 on floor 2, the downward link costs 10 and the upward
				// one costs 5.
				if (currentNodeType == INodeType.VerticalDown && sectionY > 0 &&
					pathfinder.PointNodeGrid[sectionX, sectionY - 1].PointNodes[nodeOffset].NodeType !=
					INodeType.Locked)
				{
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY - 1].PointNodes[nodeOffset].PointNode,
						(uint)(_nodeCostPerFloor * sectionY)
					);
					pathfinder.PointNodeGrid[sectionX, sectionY - 1].PointNodes[nodeOffset].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode,
						(uint)(_nodeCostPerFloor * (sectionY - 1))
					);
				}
				// Mirror case for Vertical: links to the floor above, and is skipped on the top
				// floor.
				if (currentNodeType == INodeType.Vertical && sectionY < pathfinder.Height - 1 &&
					pathfinder.PointNodeGrid[sectionX, sectionY + 1].PointNodes[nodeOffset].NodeType !=
					INodeType.Locked)
				{
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY + 1].PointNodes[nodeOffset].PointNode,
						(uint)(_nodeCostPerFloor * sectionY)
					);
					pathfinder.PointNodeGrid[sectionX, sectionY + 1].PointNodes[nodeOffset].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode,
						(uint)(_nodeCostPerFloor * (sectionY + 1))
					);
				}
			}

			//Connect Horizontal Neighbors
			if (nodeOffset > 0 && nodeOffset < NumberOfNodesPerSection - 1)
			{
				// Only inner nodes link within their own section, which with three nodes means the
				// middle node reaches both ends; end nodes never take this branch themselves.
				INodeType currentNodeType2 =
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].NodeType;
				INodeType prevNodeType =
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset - 1].NodeType;
				INodeType nextNodeType =
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset + 1].NodeType;

				//connect to prev
				bool isBlockedByRoof = (prevNodeType == INodeType.Rooftop && currentNodeType2 != INodeType.Rooftop) ||
					(prevNodeType != INodeType.Rooftop && currentNodeType2 == INodeType.Rooftop);
				// A Rooftop node links only to another Rooftop node, and a non-Rooftop node only
				// to a non-Rooftop one; Locked neighbours are never linked.
				if (prevNodeType != INodeType.Locked && !isBlockedByRoof)
				{
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset - 1].PointNode,
						(uint)(_nodeCostPerFloor * sectionY)
					);
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset - 1].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode,
						(uint)(_nodeCostPerFloor * sectionY)
					);
				}

				//connect to next
				isBlockedByRoof = (currentNodeType2 == INodeType.Rooftop && nextNodeType != INodeType.Rooftop) ||
					(currentNodeType2 != INodeType.Rooftop && nextNodeType == INodeType.Rooftop);
				if (nextNodeType != INodeType.Locked && !isBlockedByRoof)
				{
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset + 1].PointNode,
						(uint)(_nodeCostPerFloor * sectionY)
					);
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset + 1].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode,
						(uint)(_nodeCostPerFloor * sectionY)
					);
				}
			}
			//Connect Neigbors sections
			if (nodeOffset == 0 && sectionX != 0)
			{
				// The first node of a section links to the last node of the section to its left;
				// the leftmost section has no such neighbour.
				INodeType currentNodeType2 = pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[0].NodeType;
				INodeType sideNodeType =
					pathfinder.PointNodeGrid[sectionX - 1, sectionY].PointNodes[NumberOfNodesPerSection - 1].NodeType;
				//connect to prev
				bool isBlockedByRoof = (sideNodeType == INodeType.Rooftop && currentNodeType2 != INodeType.Rooftop) ||
					(sideNodeType != INodeType.Rooftop && currentNodeType2 == INodeType.Rooftop);
				if (sideNodeType != INodeType.Locked && !isBlockedByRoof)
				{
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[0].PointNode.AddConnection(
						pathfinder.PointNodeGrid[sectionX - 1, sectionY].PointNodes[NumberOfNodesPerSection - 1]
							.PointNode,
						(uint)(_nodeCostPerFloor * sectionY)
					);
					pathfinder.PointNodeGrid[sectionX - 1, sectionY].PointNodes[NumberOfNodesPerSection - 1]
						.PointNode.AddConnection(
							pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[0].PointNode,
							(uint)(_nodeCostPerFloor * sectionY)
						);
				}
			}
			// The last node links to the first node of the section to its right, skipped in the
			// rightmost section. Together with the previous branch, each boundary pair can be
			// joined from either side.
			if (nodeOffset == NumberOfNodesPerSection - 1 && sectionX != pathfinder.Width - 1)
			{
				INodeType currentNodeType2 =
					pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].NodeType;
				INodeType sideNodeType =
					pathfinder.PointNodeGrid[sectionX + 1, sectionY].PointNodes[0].NodeType;
				//connect to next
				bool isBlockedByRoof = (currentNodeType2 == INodeType.Rooftop && sideNodeType != INodeType.Rooftop) ||
					(currentNodeType2 != INodeType.Rooftop && sideNodeType == INodeType.Rooftop);
				if (sideNodeType != INodeType.Locked)
				{
					if (!isBlockedByRoof)
					{
						pathfinder.PointNodeGrid[sectionX, sectionY].PointNodes[nodeOffset].PointNode.AddConnection(
							pathfinder.PointNodeGrid[sectionX + 1, sectionY].PointNodes[0].PointNode,
							(uint)(_nodeCostPerFloor * sectionY)
						);
						pathfinder.PointNodeGrid[sectionX + 1, sectionY].PointNodes[0].PointNode
							.AddConnection(pathfinder.PointNodeGrid[sectionX, sectionY]
								.PointNodes[nodeOffset].PointNode,
								(uint)(_nodeCostPerFloor * sectionY)
							);
					}
				}
			}
		}

		/// <summary>
		/// Queues one callback per stairs room that has a StairsView. Each callback builds a chain
		/// of graph nodes over the view's movement pivots, from the middle node of the stairs
		/// sector to the middle node of the sector one floor up.
		/// </summary>
		private void SetStairsConnections(BaseCamp baseCamp, PathfinderData pathfinder)
		{
			bool hadStairsRooms = false;
			// This variable is captured by every queued callback, so they share it: callbacks take
			// consecutive slots of CachedMiddleNodes in the order they run, starting again from 0
			// each time this method is called.
			int currentMiddlePivotsCount = 0;
			foreach (var room in baseCamp)
			{
				if (room is Stairs)
				{
					var sv = RoomsController.FindView(room) as StairsView;
					if (sv != null)
					{
						hadStairsRooms = true;
						_isRoomConfigurationReadyList.Add(false);

						AstarPath.RegisterSafeUpdate(() =>
						{
							List<PointNode> middlePathPivots = new List<PointNode>();

							//(totalFloors * NodeCost) * var (Y index if going up, Y+1 if going down) 
							uint floorJumpCost = (uint)(_nodeCostPerFloor * (2 * room.Y + 1) * .5f);
							var movementPivotsCount = sv.MovementPivots.Count;

							for (int i = 0; i < sv.MovementPivots.Count; i++)
							{
								// Moves a cached node into place when one exists; otherwise adds a
								// new graph node and caches it.
								if (currentMiddlePivotsCount < CachedMiddleNodes.Count)
								{
									CachedMiddleNodes[currentMiddlePivotsCount].SetPosition(
										(Int3)sv.MovementPivots[i].position);
								}
								else
								{
									CachedMiddleNodes.Add(
										CurrentPointGraph.AddNode(
											(Int3)sv.MovementPivots[i].position));
								}
								CachedMiddleNodes[currentMiddlePivotsCount].Walkable = true;
								middlePathPivots.Add(CachedMiddleNodes[currentMiddlePivotsCount]);

								currentMiddlePivotsCount++;
							}

							// Links run bottom to top. Index 0 joins the stairs sector's middle
							// node, the last index joins the middle node one floor up, and each
							// adjacent pair of pivots is joined both ways with floorJumpCost. The
							// first step reaches index 1, so a stairs view needs at least two
							// movement pivots.
							for (int i = 0; i < movementPivotsCount; i++)
							{
								if (i == 0)
								{
									pathfinder.PointNodeGrid[room.X, room.Y].PointNodes[1].PointNode
										.AddConnection(middlePathPivots[i], (uint)(_nodeCostPerFloor * room.Y));
									middlePathPivots[i]
										.AddConnection(pathfinder.PointNodeGrid[room.X, room.Y].PointNodes[1].PointNode,
											(uint)(_nodeCostPerFloor * room.Y));

									//Connect First Node to Second Node
									middlePathPivots[i].AddConnection(middlePathPivots[i + 1], floorJumpCost);
									middlePathPivots[i + 1].AddConnection(middlePathPivots[i], floorJumpCost);
								}
								else if (i == movementPivotsCount - 1)
								{
									pathfinder.PointNodeGrid[room.X, room.Y + 1].PointNodes[1].PointNode
										.AddConnection(middlePathPivots[i], (uint)(_nodeCostPerFloor * (room.Y + 1)));
									middlePathPivots[i].AddConnection(
										pathfinder.PointNodeGrid[room.X, room.Y + 1].PointNodes[1].PointNode,
										(uint)(_nodeCostPerFloor * (room.Y + 1)));
									middlePathPivots[i].AddConnection(middlePathPivots[i - 1], floorJumpCost);
									middlePathPivots[i - 1].AddConnection(middlePathPivots[i], floorJumpCost);
								}
								else
								{
									// Adds the link to the last pivot early; the last-index branch
									// requests the same pair again.
									if (i == movementPivotsCount - 2)
									{
										middlePathPivots[i].AddConnection(middlePathPivots[i + 1], floorJumpCost);
										middlePathPivots[i + 1].AddConnection(middlePathPivots[i], floorJumpCost);
									}

									middlePathPivots[i]
										.AddConnection(middlePathPivots[i - 1], floorJumpCost);
									middlePathPivots[i - 1]
										.AddConnection(middlePathPivots[i], floorJumpCost);
								}
							}
							// Drops one pending entry; whichever stairs callback finishes last
							// sets AllRoomsReady.
							_isRoomConfigurationReadyList.RemoveAt(0);
							if (_isRoomConfigurationReadyList.Count == 0)
							{
								AllRoomsReady = true;
							}
						});
					}
				}
			}
			// With no stairs views nothing is queued, so readiness is set right away.
			if (!hadStairsRooms)
			{
				//If it didn't have any stairs
				AllRoomsReady = true;
			}
		}

		/// <summary>
		/// Reserves a free pivot around a point node and returns it, or returns null when the index
		/// is out of range or the node's pivots are all taken. The flat index decodes as section =
		/// idx / N, width = section % Width, height = section / Width, col = idx % N; with Width 4
		/// and N 3, index 17 is section 5, i.e. width 1, height 1, col 2.
		/// </summary>
		public MovementGridPivot GetAvailablePivot(int pointNodeIdx, float direction)
		{
			int width = (pointNodeIdx / NumberOfNodesPerSection) % View.Model.Width;
			int height = (pointNodeIdx / NumberOfNodesPerSection) / View.Model.Width;
			int col = (pointNodeIdx % NumberOfNodesPerSection);

			if (pointNodeIdx < 0 || pointNodeIdx >= View.Model.Width * View.Model.Height * NumberOfNodesPerSection)
			{
				Debug.LogWarning("Wrong pointNodeIdx!! " + pointNodeIdx);
				return null;
			}

			var gridIdxs = View.Model.PointNodeGrid[width, height].PointNodes[col].MovementGridIndexes;
			MovementGridPivot returnObject;

			//Same Zs priority, check by X
			//Direction - turn left
			if (direction < 0)
			{
				//Check Close to Init, going from i to n
				for (int i = 0; i < gridIdxs.Count; i++)
				{
					// A negative direction scans the node's pivot indexes from first to last, so
					// node 1 tries index 3 first.
					if (!View.Model.PointNodeGrid[width, height].MovementGridPivots[gridIdxs[i]].IsUsed)
					{
						returnObject = View.Model.PointNodeGrid[width, height].MovementGridPivots[gridIdxs[i]];
						// Marking a shared pivot used also hides it from the neighbouring node
						// that owns the same column.
						returnObject.IsUsed = true;
						return returnObject;
					}
				}

				//No more nodes available, return to deactivate the movement
				Debug.LogWarning("No node available for direction left, node index " + pointNodeIdx);
				return null;
			}
			//Check Close to Limit, going from n to i
			for (int i = gridIdxs.Count - 1; i >= 0; i--)
			{
				// Zero or a positive direction scans from last to first, so node 1 tries index 8
				// first.
				if (!View.Model.PointNodeGrid[width, height].MovementGridPivots[gridIdxs[i]].IsUsed)
				{
					returnObject = View.Model.PointNodeGrid[width, height].MovementGridPivots[gridIdxs[i]];
					returnObject.IsUsed = true;
					return returnObject;
				}
			}

			//No more nodes available, do nothing
			Debug.LogWarning("No node available for direction right, node index " + pointNodeIdx);
			return null;
		}

		public void ReleaseAllPivots(int pointNodeIdx)
		{
			// Frees every pivot the node owns, including those in the column shared with a
			// neighbour, whichever node reserved them.
			int width = (pointNodeIdx / NumberOfNodesPerSection) % View.Model.Width;
			int height = (pointNodeIdx / NumberOfNodesPerSection) / View.Model.Width;
			int col = (pointNodeIdx % NumberOfNodesPerSection);

			var gridIdxs = View.Model.PointNodeGrid[width, height].PointNodes[col].MovementGridIndexes;
			for (int i = 0; i < gridIdxs.Count; i++)
			{
				View.Model.PointNodeGrid[width, height].MovementGridPivots[gridIdxs[i]].IsUsed = false;
			}
		}

		public void ReleaseTargetPivotInNode(int pointNodeIdx, int pivotIdx)
		{
			// -1 means no pivot was reserved.
			if (pivotIdx == -1)
				return;

			int width = (pointNodeIdx / NumberOfNodesPerSection) % View.Model.Width;
			int height = (pointNodeIdx / NumberOfNodesPerSection) / View.Model.Width;

			// pivotIdx is a section-wide pivot index, so only the node's section is decoded.
			View.Model.PointNodeGrid[width, height].MovementGridPivots[pivotIdx].IsUsed = false;
		}

		/// <summary>
		/// Picks the node whose third of the sector contains offset, measured from the sector's
		/// left edge. With width 6 and spacing 2, offset 1 gives node 0, 5 gives node 2, and 3
		/// gives the middle node; exactly 2 or 4 also fall to the middle node.
		/// </summary>
		public Vector3 GetNodePositionByCoordAndDirection(Vector2 coords, float offset)
		{
			int index;
			if (offset < _nodeHorizontalOffset)
			{
				index = 0;
			}
			else if (offset > (SectorDimensions.x - _nodeHorizontalOffset))
			{
				index = NumberOfNodesPerSection - 1;
			}
			else
			{
				index = NumberOfNodesPerSection / 2;
			}
			var section = View.Model.PointNodeGrid[(int)coords.x, (int)coords.y];
			var node = section.PointNodes[index];
			// Returns the position stored at creation, not the lifted graph node position.
			return node.PointPosition;
		}

		public Vector3 GetNodePositionByCoord(Vector2 coords)
		{
			// The casts truncate the coordinates, and the middle node is returned.
			var section = View.Model.PointNodeGrid[(int)coords.x, (int)coords.y];
			var node = section.PointNodes[1];
			return node.PointPosition;
		}

		/// <summary>
		/// Opens a vertical link from a node up to the same column on the floor above. Returns
		/// false on the top floor or when the node is already Vertical. The edits run immediately
		/// rather than through RegisterSafeUpdate.
		/// </summary>
		public bool ClimbSkill(int nodeGridIdx)
		{
			int width = (nodeGridIdx / NumberOfNodesPerSection) % View.Model.Width;
			int height = (nodeGridIdx / NumberOfNodesPerSection) / View.Model.Width;
			int col = (nodeGridIdx % NumberOfNodesPerSection);

			PathfinderData model = View.Model;
			if (height < View.Model.Height - 1)
			{
				var sectionUp = model.PointNodeGrid[width, height + 1];
				var sectionCurrent = model.PointNodeGrid[width, height];
				if (sectionCurrent.PointNodes[col].NodeType == INodeType.Vertical)
				{
					Debug.LogWarning("RoomModel is already vertical type!");
					return false;
				}
				// Both ends get their types before either is connected, because ConnectNode skips
				// the vertical link while the other end is Locked.
				sectionCurrent.PointNodes[col].UpdateNodeState(INodeType.Vertical);
				// The result of UpdateNodeState only drives the log message here.
				if (sectionUp.PointNodes[col].UpdateNodeState(INodeType.VerticalDown))
				{
					Debug.Log("Upper room was locked!!");
				}
				//Connect room node
				ConnectNode(model, width, height, col);
				//Connect upper room node
				ConnectNode(model, width, height + 1, col);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Opens a side passage from a node to its neighbour on the same floor, trying the
		/// right-hand neighbour first and the left-hand one only if that made no change. Positions
		/// count across the whole floor, so the neighbour can be in the next section: with Width 4
		/// and N 3, index 17 is position 5 on its floor, and its right neighbour, position 6, is
		/// the first node of section width 2.
		/// </summary>
		public bool BreachWallNodeSkill(int nodeGridIdx)
		{
			int width = (nodeGridIdx / NumberOfNodesPerSection) % View.Model.Width;
			int height = (nodeGridIdx / NumberOfNodesPerSection) / View.Model.Width;
			int col = (nodeGridIdx % NumberOfNodesPerSection);

			// Nodes per floor; idx is the node's position within its floor.
			int widthCount = NumberOfNodesPerSection * View.Model.Width;
			int idx = (nodeGridIdx % widthCount);

			PathfinderData model = View.Model;
			int nextWidth = width;
			int nextIdx = idx + 1;
			int nextCol = nextIdx % NumberOfNodesPerSection;
			bool madeAnyChange = false;

			if (nextIdx < widthCount)
			{
				nextWidth = (nextIdx / NumberOfNodesPerSection) % View.Model.Width;
				// A change counts when UpdateNodeState reports one, or when the breaching node was
				// Rooftop and is turned Horizontal; with no change the method moves on to the left
				// side.
				if (model.PointNodeGrid[nextWidth, height].PointNodes[nextCol].UpdateNodeState(INodeType.Horizontal, true))
				{
					madeAnyChange = true;
				}

				//RoomTop
				if (model.PointNodeGrid[width, height].PointNodes[col].NodeType == INodeType.Rooftop)
				{
					madeAnyChange = true;
					model.PointNodeGrid[width, height].PointNodes[col].UpdateNodeState(INodeType.Horizontal);
				}
				if (madeAnyChange)
				{
					//Connect room node
					ConnectNode(model, width, height, col);
					//Connect near wall to room
					ConnectNode(model, nextWidth, height, nextCol);
					return true;
				}
			}

			// The right-hand attempt returns whenever it changes anything, so madeAnyChange is
			// still false here.
			nextIdx = idx - 1;
			if (nextIdx >= 0)
			{
				nextWidth = (nextIdx / NumberOfNodesPerSection) % View.Model.Width;
				nextCol = nextIdx % NumberOfNodesPerSection;
				if (model.PointNodeGrid[nextWidth, height].PointNodes[nextCol].UpdateNodeState(INodeType.Horizontal, true))
				{
					madeAnyChange = true;
				}
				//RoomTop
				if (model.PointNodeGrid[width, height].PointNodes[col].NodeType == INodeType.Rooftop)
				{
					madeAnyChange = true;
					model.PointNodeGrid[width, height].PointNodes[col].UpdateNodeState(INodeType.Horizontal);
				}
				if (madeAnyChange)
				{
					//Connect room node
					ConnectNode(model, width, height, col);
					//Connect near wall to room
					ConnectNode(model, nextWidth, height, nextCol);

					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Mirror of ClimbSkill for the floor below. Returns false on the ground floor or when the
		/// node is already VerticalDown; otherwise it links the two floors immediately.
		/// </summary>
		public bool DigFloor(int nodeGridIdx)
		{
			int width = (nodeGridIdx / NumberOfNodesPerSection) % View.Model.Width;
			int height = (nodeGridIdx / NumberOfNodesPerSection) / View.Model.Width;
			int col = (nodeGridIdx % NumberOfNodesPerSection);

			PathfinderData model = View.Model;
			if (height > 0)
			{
				var sectionDown = model.PointNodeGrid[width, height - 1];
				var sectionCurrent = model.PointNodeGrid[width, height];
				if (sectionCurrent.PointNodes[col].NodeType == INodeType.VerticalDown)
				{
					Debug.LogWarning("RoomModel is already VerticalDown type!");
					return false;
				}
				sectionCurrent.PointNodes[col].UpdateNodeState(INodeType.VerticalDown);
				if (sectionDown.PointNodes[col].UpdateNodeState(INodeType.Vertical))
				{
					Debug.Log("Upper room was locked!!");
				}
				//Connect room node
				ConnectNode(model, width, height, col);
				//Connect lower room node
				ConnectNode(model, width, height - 1, col);

				return true;
			}
			return false;
		}

	}
}
