/*
 * Manages the chart's object dictionary m_ChartObjects and the path lists tied to it. Most public
 * setters follow one pattern: look up an object by UID, change one property, call RefreshAll only
 * when asked, and return whether the UID was found. Removal methods call DestroyResources on each
 * object before dropping it, and when the pinned object is removed, ReAssignPinnedObject picks a
 * replacement by a fixed type priority. Info box strings, chart heading and other chart-wide
 * values are kept in fields. The extent routines build a bounding box from objects and run line
 * templates near the pinned object, and its midpoint becomes m_GlobalOffsetMetres before the
 * backdrop geometry is rebuilt.
 */
using Ixmebex.Helpers;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Resources;
using System.Drawing.Drawing2D;
using System.Collections.Generic;
using Microsoft.WindowsAPICodePack.DirectX.Direct2D1;
using Microsoft.WindowsAPICodePack.DirectX.DirectWrite;

namespace Ixmebex.UI
{
	public sealed partial class D2DChartCore : UserControl
	{
		/// <summary>
		/// Chooses a new pinned object by type priority: SurfaceVehicle, then SubseaVehicle,
		/// ArrayBeacon, CalibratingBeacon, MobileBeacon, WayPoint and finally RegionDragPoint.
		/// Within a type, the first match in dictionary enumeration order wins. If no object has
		/// any of these types, PinnedObject becomes -1.
		/// </summary>
		private void ReAssignPinnedObject()
		{
			try
			{
				// Stays false until some pass finds a match, and each later pass is skipped once
				// it is true.
				bool bReassignSet = false;
				//Try and re-assign a new object to be pinned in the centre...generally
				//re-assigns start with SurfaceVehicle...
				foreach (ChartObject obj in m_ChartObjects.Values)
				{
					if (obj.ObjectType == ObjectType.SurfaceVehicle)
					{
						PinnedObject = obj.UID;
						bReassignSet = true;
						break;
					}
				}
				if (!bReassignSet)
				{
					foreach (ChartObject obj in m_ChartObjects.Values)
					{
						if (obj.ObjectType == ObjectType.SubseaVehicle)
						{
							PinnedObject = obj.UID;
							bReassignSet = true;
							break;
						}
					}
				}
				if (!bReassignSet)
				{
					foreach (ChartObject obj in m_ChartObjects.Values)
					{
						if (obj.ObjectType == ObjectType.ArrayBeacon)
						{
							PinnedObject = obj.UID;
							bReassignSet = true;
							break;
						}
					}
				}
				if (!bReassignSet)
				{
					foreach (ChartObject obj in m_ChartObjects.Values)
					{
						if (obj.ObjectType == ObjectType.CalibratingBeacon)
						{
							PinnedObject = obj.UID;
							bReassignSet = true;
							break;
						}
					}
				}
				if (!bReassignSet)
				{
					foreach (ChartObject obj in m_ChartObjects.Values)
					{
						if (obj.ObjectType == ObjectType.MobileBeacon)
						{
							PinnedObject = obj.UID;
							bReassignSet = true;
							break;
						}
					}
				}
				if (!bReassignSet)
				{
					foreach (ChartObject obj in m_ChartObjects.Values)
					{
						if (obj.ObjectType == ObjectType.WayPoint)
						{
							PinnedObject = obj.UID;
							bReassignSet = true;
							break;
						}
					}
				}
				if (!bReassignSet)
				{
					foreach (ChartObject obj in m_ChartObjects.Values)
					{
						if (obj.ObjectType == ObjectType.RegionDragPoint)
						{
							PinnedObject = obj.UID;
							bReassignSet = true;
							break;
						}
					}
				}
				if (!bReassignSet)
				{
					// Reached when the dictionary is empty or holds only types outside the
					// priority list.
					PinnedObject = -1;
				}
			}
			catch(Exception ex)
			{
				WindowsEvent.Log(ex);
			}
		}

		/// <summary>
		/// Clears the selection state, the pinned UID, every object and the four path and template
		/// collections. Returns false only if an exception was caught and logged. The bRefresh
		/// argument is not read here, so no RefreshAll happens.
		/// </summary>
		public bool RemoveAllObjects(bool bRefresh = true)
		{
			bool bResult = false;
			try
			{
				// The hovered, moving and dragged references are dropped first so nothing still
				// points at objects that are about to be destroyed.
				m_HoveredObject = null;
				m_MovingObject = null;
				m_CurrentDraggedRangeLine = null;

				// Writes m_PinnedObject directly rather than going through the PinnedObject
				// property that ReAssignPinnedObject uses.
				m_PinnedObject = -1;

				//Release resources
				foreach (ChartObject obj in m_ChartObjects.Values)
				{
					// Resources are released for every object before Clear, because the dictionary
					// no longer holds the objects once it has been cleared.
					obj.DestroyResources();
				}

				//and clear...
				m_ChartObjects.Clear();
				m_StaticPaths.Clear();
				m_PulsedAcousticPaths.Clear();
				m_RangeBearingLines.Clear();
				m_RunLineTemplates.Clear();

				bResult = true;
			}
			catch(Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Removes every object whose UID is not in listOfObjectsToRetain, along with its
		/// associated lines and paths. The pinned object is reassigned only if it was removed. For
		/// example, retaining {5, 9} while 3 is pinned removes 3, and the new pin is chosen by type
		/// priority from objects 5 and 9 only.
		/// </summary>
		public bool RemoveAllObjectsExcept(List<long> listOfObjectsToRetain, bool bRefresh = true)
		{
			bool bResult = false;
			try
			{
				// The doomed objects are gathered first because removing entries from a Dictionary
				// while enumerating its Values throws InvalidOperationException.
				List<ChartObject> listRemove = new List<ChartObject>();
				foreach(ChartObject obj in m_ChartObjects.Values)
				{
					if(listOfObjectsToRetain.Contains(obj.UID) == false)
					{
						listRemove.Add(obj);
					}
				}

				foreach(ChartObject obj in listRemove)
				{
					obj.DestroyResources();
					// Associated lines and paths are cleared by UID before the object leaves the
					// dictionary.
					RemoveAssociatedLinesAndPathsFromObject(obj.UID);
					m_ChartObjects.Remove(obj.UID);
				}

				// A pinned value of -1 means nothing is pinned, so no reassignment is tried.
				if(PinnedObject != -1)
				{
					if(listOfObjectsToRetain.Contains(PinnedObject) == false)
					{
						ReAssignPinnedObject();
					}
				}

				bResult = true;
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Returns false both for an unknown UID and for a caught exception.
		/// </summary>
		public bool IsPresent(long uid)
		{
			bool bResult = false;
			try
			{
				bResult = m_ChartObjects.ContainsKey(uid);
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Switches an object among MobileBeacon, CalibratingBeacon and ArrayBeacon only. Any other
		/// current type or requested type leaves the object unchanged and returns false.
		/// </summary>
		public bool ChangeBeaconType(long uid, ObjectType newObjectType, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];

					if (obj.ObjectType == ObjectType.MobileBeacon ||
						obj.ObjectType == ObjectType.CalibratingBeacon ||
						obj.ObjectType == ObjectType.ArrayBeacon)
					{
						switch (newObjectType)
						{
							case ObjectType.MobileBeacon:
							case ObjectType.CalibratingBeacon:
							case ObjectType.ArrayBeacon:
								{
									obj.ObjectType = newObjectType;
									if (bRefesh)
									{
										// RefreshAll runs before m_bAnimatableBeaconExists is
										// recomputed below, so any refresh here still sees the
										// previous flag value.
										RefreshAll();
									}
									// The flag is rebuilt across all objects and is true only if
									// at least one CalibratingBeacon remains. For example,
									// changing the only CalibratingBeacon to ArrayBeacon leaves it
									// false.
									m_bAnimatableBeaconExists = false;
									foreach (ChartObject checkObject in m_ChartObjects.Values)
									{
										if (checkObject.ObjectType == ObjectType.CalibratingBeacon)
										{
											m_bAnimatableBeaconExists = true;
											break;
										}
									}
									bResult = true;
								}
								break;
							default:
								break;
						}
					}
				}
			}
			catch(Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Like the setters that follow, this returns true only when the UID exists. Passing
		/// bRefesh false lets a caller batch several updates and call RefreshAll once.
		/// </summary>
		public bool SetObjectName(long uid, string name, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.Name = name;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectMaximumHistory(long uid, int nMaximumHistoryAllowed, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.MaximumHistory = nMaximumHistoryAllowed;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectMovableByMouse(long uid, bool bMovable, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.MovableByMouse = bMovable;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Stores the offset that CalculateObjectExtents later subtracts from the primary position
		/// to find the shape centre used for zoom-to-fit.
		/// </summary>
		public bool SetObjectCrpToCentreMetres(long uid, Point2D offset, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.CrpToCentreMetres = offset;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;

		}

		public bool SetObjectPrimaryColor(long uid, Color color, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					// The System.Drawing colour is converted to the Direct2D ColorF form that the
					// object stores.
					obj.PrimaryFillColor = Utilities.ToColorF(color);
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectPrimaryPosition(long uid, Point2D newPositionMetres, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.PrimaryPositionMetres = newPositionMetres;
					if (bRefesh)
					{
						RefreshAll();
					}

					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// This 3D overload writes PrimaryPosition3DMetres rather than PrimaryPositionMetres, which
		/// is the value the extent calculation reads.
		/// </summary>
		public bool SetObjectPrimaryPosition(long uid, Point3D newPositionMetres, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.PrimaryPosition3DMetres = newPositionMetres;
					if (bRefesh)
					{
						RefreshAll();
					}
					
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectAdditionalPosition(long uid, AdditionalType stateType, Point2D newPositionMetres, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.SetAdditionalPositionMetres(stateType, newPositionMetres);
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectAdditionalPosition(long uid, AdditionalType stateType, Point3D newPositionMetres, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.SetAdditionalPosition3DMetres(stateType, newPositionMetres);
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Setting a course also marks it valid. Nothing in this method clears that flag again.
		/// </summary>
		public bool SetObjectCourseMadeGood(long uid, double dCMGDegrees, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.CourseMadeGood = dCMGDegrees;
					obj.CourseMadeGoodValid = true;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectCourseMadeGoodVisible(long uid, bool bVisible, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.CourseMadeGoodVisible = bVisible;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Returns the stored value unchanged. No wrapping or range check is applied on either get
		/// or set.
		/// </summary>
		public double GetChartHeading()
		{
			return m_dChartHeading;
		}

		public bool SetChartHeading(double dHeadingDegrees, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				m_dChartHeading = dHeadingDegrees;
				if (bRefesh)
				{
					RefreshAll();
				}
				bResult = true;
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// ai is called only when the heading goes from invalid to valid and the object is the
		/// pinned one. Later heading updates on an already valid object do not call it.
		/// </summary>
		public bool SetObjectPrimaryHeading(long uid, double dHeadingDegrees, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.PrimaryHeading = dHeadingDegrees;
					if(obj.PrimaryHeadingValid == false)
					{
						obj.PrimaryHeadingValid = true;
						if (uid == PinnedObject && ai != null)
						{
							ai(uid, obj.ObjectType);
						}
					}
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectAdditionalHeading(long uid, AdditionalType stateType, double heading, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					// Setting an additional heading also marks that state's heading valid, just as
					// the course setter does for course made good.
					obj.SetAdditionalHeading(stateType, heading);
					obj.SetAdditionalHeadingValid(stateType, true);
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Only an actual change of validity triggers ai (for the pinned object) and RefreshAll.
		/// Setting the same value again still returns true but does nothing else.
		/// </summary>
		public bool SetObjectPrimaryHeadingValid(long uid, bool bValid, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					if (obj.PrimaryHeadingValid != bValid)
					{
						obj.PrimaryHeadingValid = bValid;
						if (uid == PinnedObject && ai != null)
						{
							ai(uid, obj.ObjectType);
						}
						if (bRefesh)
						{
							RefreshAll();
						}
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectAdditionalHeadingValid(long uid, AdditionalType stateType, bool bHeadingValid, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.SetAdditionalHeadingValid(stateType, bHeadingValid);
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Unlike most setters here, this method has no try/catch, so any exception goes to the
		/// caller.
		/// </summary>
		public bool SetObjectHeadingVisible(long uid, bool bVisible, bool bRefesh = true)
		{
			bool bResult = false;
			if (m_ChartObjects.ContainsKey(uid))
			{
				ChartObject obj = m_ChartObjects[uid];
				obj.HeadingVisible = bVisible;
				if (bRefesh)
				{
					RefreshAll();
				}
				bResult = true;
			}
			return bResult;
		}

		public void SetInfoBoxLabels(string topLeft, string topRight, string bottomLeft, string bottomRight, bool bRefesh = true)
		{
			try
			{
				m_TopLeftLabel = topLeft;
				m_TopRightLabel = topRight;
				m_BottomLeftLabel = bottomLeft;
				m_BottomRightLabel = bottomRight;
				if (bRefesh)
				{
					RefreshAll();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
		}

		public void SetInfoBoxData(string topLeft, string topRight, string bottomLeft, string bottomRight, bool bRefesh = true)
		{
			try
			{
				m_TopLeftData = topLeft;
				m_TopRightData = topRight;
				m_BottomLeftData = bottomLeft;
				m_BottomRightData = bottomRight;
				if (bRefesh)
				{
					RefreshAll();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
		}

		/// <summary>
		/// location is tested bit by bit, so a combined value such as TopLeft | BottomRight sets
		/// every slot it names to the same label.
		/// </summary>
		public void SetInfoBoxLabel(InfoBox location, string label, bool bRefesh = true)
		{
			try
			{
				if ((location & InfoBox.TopLeft) != 0)
				{
					m_TopLeftLabel = label;
				}
				if ((location & InfoBox.TopRight) != 0)
				{
					m_TopRightLabel = label;
				}
				if ((location & InfoBox.BottomLeft) != 0)
				{
					m_BottomLeftLabel = label;
				}
				if ((location & InfoBox.BottomRight) != 0)
				{
					m_BottomRightLabel = label;
				}
				if (bRefesh)
				{
					RefreshAll();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
		}

		/// <summary>
		/// Same flag handling as SetInfoBoxLabel, applied to the data strings.
		/// </summary>
		public void SetInfoBoxData(InfoBox location, string value, bool bRefesh = true)
		{
			try
			{
				if ((location & InfoBox.TopLeft) != 0)
				{
					m_TopLeftData = value;
				}
				if ((location & InfoBox.TopRight) != 0)
				{
					m_TopRightData = value;
				}
				if ((location & InfoBox.BottomLeft) != 0)
				{
					m_BottomLeftData = value;
				}
				if ((location & InfoBox.BottomRight) != 0)
				{
					m_BottomRightData = value;
				}
				if (bRefesh)
				{
					RefreshAll();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
		}

		/// <summary>
		/// Uses equality rather than bit tests, so only a single location matches. A combined flag
		/// value returns string.Empty.
		/// </summary>
		public string GetInfoBoxLabel(InfoBox location)
		{
			string strResult = string.Empty;
			try
			{
				if (location == InfoBox.TopLeft)
				{
					strResult = m_TopLeftLabel;
				}
				if (location == InfoBox.TopRight)
				{
					strResult = m_TopRightLabel;
				}
				if (location == InfoBox.BottomLeft)
				{
					strResult = m_BottomLeftLabel;
				}
				if (location == InfoBox.BottomRight)
				{
					strResult = m_BottomRightLabel;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return strResult;
		}

		/// <summary>
		/// Like GetInfoBoxLabel, a combined or unknown location value gives string.Empty.
		/// </summary>
		public string GetInfoBoxData(InfoBox location)
		{
			string strResult = string.Empty;
			try
			{
				if (location == InfoBox.TopLeft)
				{
					strResult = m_TopLeftData;
				}
				if (location == InfoBox.TopRight)
				{
					strResult = m_TopRightData;
				}
				if (location == InfoBox.BottomLeft)
				{
					strResult = m_BottomLeftData;
				}
				if (location == InfoBox.BottomRight)
				{
					strResult = m_BottomRightData;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return strResult;
		}

		public double GetErrorEllipseScaleFactor()
		{
			return m_ErrorEllipseScaleFactor;
		}

		/// <summary>
		/// The scale is stored as given, with no range check. Zero or negative values are accepted.
		/// </summary>
		public void SetErrorEllipseScaleFactor(double scale, bool bRefesh = true)
		{
			try
			{
				m_ErrorEllipseScaleFactor = scale;
				if (bRefesh)
				{
					RefreshAll();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
		}

		public void SetBackdropGeometryLineWidth(float width, bool bRefesh = true)
		{
			try
			{
				m_BackdropGeometryLineWidth = width;
				if (bRefesh)
				{
					RefreshAll();
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
		}

		/// <summary>
		/// Only SurfaceVehicle and SubseaVehicle objects accept a size, and other types return
		/// false. SetObjectShape overwrites this size with the geometry bounds, so set the size
		/// after the shape.
		/// </summary>
		public bool SetObjectShapeRequiredSizeMetres(long uid, double widthMetres, double heightMetres, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					if (obj.ObjectType == ObjectType.SurfaceVehicle || obj.ObjectType == ObjectType.SubseaVehicle)
					{
						obj.ScalableShapeRequiredSizeMetres = new SizeD(widthMetres, heightMetres);
						if (bRefesh)
						{
							RefreshAll();
						}
						bResult = true;
					}
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Rejects shapeUID -1 and UIDs not present in m_VesselGeometries, returning false. On
		/// success the object shares the geometry instance from the dictionary, and its required
		/// size is reset to the geometry's bounds, whose units are taken as metres.
		/// </summary>
		public bool SetObjectShape(long uid, long shapeUID, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					if (obj.ObjectType == ObjectType.SurfaceVehicle || obj.ObjectType == ObjectType.SubseaVehicle)
					{
						if (shapeUID != -1 && m_VesselGeometries.ContainsKey(shapeUID))
						{
							Geometry geometry = m_VesselGeometries[shapeUID];

							obj.ScalableShapeUID = shapeUID;
							obj.ScalableShape = geometry;
							obj.ScalableShapeBounds = geometry.GetBounds();
							obj.ScalableShapeRequiredSizeMetres = new SizeD(obj.ScalableShapeBounds.Width, obj.ScalableShapeBounds.Height);

							if (bRefesh)
							{
								RefreshAll();
							}
							bResult = true;
						}
					}
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectShapeVisible(long uid, bool bVisible, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.ScalableShapeVisible = bVisible;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Despite the method name, this sets LineColor on any object type, with no vehicle check
		/// and no try/catch.
		/// </summary>
		public bool SetObjectShapeColor(long uid, Color color, bool bRefesh = true)
		{
			bool bResult = false;
			if (m_ChartObjects.ContainsKey(uid))
			{
				ChartObject obj = m_ChartObjects[uid];
				obj.LineColor = Utilities.ToColorF(color);

				if (bRefesh)
				{
					RefreshAll();
				}
				bResult = true;
			}
			return bResult;
		}

		/// <summary>
		/// This method has no try/catch, and the radius is stored unvalidated.
		/// </summary>
		public bool SetObjectSingleWatchCircleRadius(long uid, double radiusMetres, bool bRefesh = true)
		{
			bool bResult = false;
			if (m_ChartObjects.ContainsKey(uid))
			{
				ChartObject obj = m_ChartObjects[uid];
				obj.SingleWatchCircleRadiusMetres = radiusMetres;

				if (bRefesh)
				{
					RefreshAll();
				}
				bResult = true;
			}
			return bResult;
		}

		public bool SetObjectSingleWatchCircleVisibility(long uid, bool bVisible, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.SingleWatchCircleVisible = bVisible;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		public bool SetObjectSingleWatchCircleStatus(long uid, WatchStatus ws, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.SingleWatchCircleStatus = ws;
					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// The minor axis, major axis and theta are stored as given. Nothing checks that the minor
		/// axis is no larger than the major one.
		/// </summary>
		public bool SetObjectErrorEllipse(long uid, double errorMinor, double errorMajor, double thetaDegrees, bool bRefesh = true)
		{
			bool bResult = false;

			try
			{
				if (m_ChartObjects.ContainsKey(uid))
				{
					ChartObject obj = m_ChartObjects[uid];
					obj.ErrorEllipseMinorMetres = errorMinor;
					obj.ErrorEllipseMajorMetres = errorMajor;
					obj.ErrorEllipseTheta = thetaDegrees;

					if (bRefesh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Returns false unless both endpoints exist. The path records UIDs and object types, not
		/// object references. Nothing prevents adding a second path with the same rangeLineUID.
		/// </summary>
		public bool AddStaticPath(long rangeLineUID, long sourceUID, long destUID, AcousticPathState state, float lineWidth = 3.0f, bool bShowArrow = true, bool bRefresh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(sourceUID) && m_ChartObjects.ContainsKey(destUID))
				{
					ChartObject sourceObj = m_ChartObjects[sourceUID];
					ChartObject destObj = m_ChartObjects[destUID];
					StaticPath staticPath = new StaticPath(rangeLineUID, sourceObj.UID, sourceObj.ObjectType, destObj.UID, destObj.ObjectType, state, lineWidth, bShowArrow);
					m_StaticPaths.Add(staticPath);
					if (bRefresh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Removes every path carrying this UID, so duplicates go together. Returns true even when
		/// no path matched.
		/// </summary>
		public bool RemoveStaticPath(long rangeLineUID, bool bRefesh = true)
		{
			bool bResult = false;
			try
			{
				m_StaticPaths.RemoveAll(srl => srl.UID == rangeLineUID);
				if (bRefesh)
				{
					RefreshAll();
				}
				bResult = true;
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Each call appends a new PulsedAcousticPath, so repeated pulses between the same pair
		/// build up in m_PulsedAcousticPaths.
		/// </summary>
		public bool PulseAcousticPath(long sourceUID, long destUID, AcousticPathState state, float lineWidth = 3.0f, bool bShowArrow = true, bool bRefresh = true)
		{
			bool bResult = false;
			try
			{
				if (m_ChartObjects.ContainsKey(sourceUID) && m_ChartObjects.ContainsKey(destUID))
				{
					ChartObject sourceObj = m_ChartObjects[sourceUID];
					ChartObject destObj = m_ChartObjects[destUID];
					PulsedAcousticPath pPath = new PulsedAcousticPath(sourceObj.UID, sourceObj.ObjectType, destObj.UID, destObj.ObjectType, state, lineWidth, bShowArrow);
					m_PulsedAcousticPaths.Add(pPath);
					if (bRefresh)
					{
						RefreshAll();
					}
					bResult = true;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		/// <summary>
		/// Returns true when at least one positioned object or any run line template was visited,
		/// even if none of them lay within m_ZoomToFitDistanceMetresRelativeToPinnedObject. In that
		/// case the outputs keep their starting values.
		/// </summary>
		private bool CalculateObjectExtents(out Point2D ptCoMin, out Point2D ptCoMax)
		{
			bool bResult = false;
			
			//Calculate extents with all objects considered...
			ptCoMin = new Point2D(1.7976931348623158e+307, 1.7976931348623158e+307);
			// The minimum starts hugely positive and the maximum hugely negative, so the first
			// included item replaces both. If nothing is included, their midpoint is exactly 0 on
			// each axis.
			ptCoMax = new Point2D(-1.7976931348623158e+307, -1.7976931348623158e+307);
			int nItemsConsidered = 0;
			int nRunLinesConsidered = 0;

			// Without a pinned object, the distance filter is measured from the origin (0,0).
			Point2D offsetMetres = new Point2D(0, 0);
			
			//use currently chart pinned object as the offset...
			ChartObject pinnedChartObject = GetPinnedChartObject();
			if(pinnedChartObject != null)
			{
				offsetMetres = pinnedChartObject.PrimaryPositionMetres;
			}
			
			try
			{
				foreach (ChartObject obj in m_ChartObjects.Values)
				{
					if (double.IsNaN(obj.PrimaryPositionMetres.X) == false && double.IsNaN(obj.PrimaryPositionMetres.Y) == false)
					{
						SizeD shapeSizeMetres = new SizeD(0, 0);
						if (obj.ScalableShape != null)
						{
							shapeSizeMetres = obj.ScalableShapeRequiredSizeMetres;
						}

						// Moves from the CRP position to the shape centre. For example, a position
						// of (10,20) with a CRP-to-centre value of (2,-4) gives a centre of
						// (8,24).
						Point2D shapeExtraForCRPMetres = obj.PrimaryPositionMetres - obj.CrpToCentreMetres;

						double minX = shapeExtraForCRPMetres.X - (shapeSizeMetres.Width / 2);
						double maxX = shapeExtraForCRPMetres.X + (shapeSizeMetres.Width / 2);
						double minY = shapeExtraForCRPMetres.Y - (shapeSizeMetres.Height / 2);
						double maxY = shapeExtraForCRPMetres.Y + (shapeSizeMetres.Height / 2);

						double diffMinX = minX - offsetMetres.X;
						double diffMaxX = maxX - offsetMetres.X;

						double diffMinY = minY - offsetMetres.Y;
						double diffMaxY = maxY - offsetMetres.Y;

						// All four edges must lie strictly inside the fit distance. For example,
						// with a pin at (100,200) and a fit distance of 5000, an object whose maxX
						// is 5200 gives 5100 and is left out.
						if (
								(Math.Abs(diffMinX) < m_ZoomToFitDistanceMetresRelativeToPinnedObject) &&
								(Math.Abs(diffMaxX) < m_ZoomToFitDistanceMetresRelativeToPinnedObject) &&
								(Math.Abs(diffMinY) < m_ZoomToFitDistanceMetresRelativeToPinnedObject) &&
								(Math.Abs(diffMaxY) < m_ZoomToFitDistanceMetresRelativeToPinnedObject)
							)
						{
							if (minX < ptCoMin.X)
							{
								ptCoMin.X = minX;
							}
							if (minY < ptCoMin.Y)
							{
								ptCoMin.Y = minY;
							}
							if (maxX > ptCoMax.X)
							{
								ptCoMax.X = maxX;
							}
							if (maxY > ptCoMax.Y)
							{
								ptCoMax.Y = maxY;
							}

						}

						// Counted as considered even when the distance test excluded it, which is
						// why the return value alone does not show that the extents changed.
						nItemsConsidered++;
					}
					else
					{
						//Skip this item at present, until it is initialised and has a valid position
						continue;
					}
				}

				foreach (RunLineTemplate rlt in m_RunLineTemplates)
				{
					Point2D rltMin;
					Point2D rltMax;
					// Each template reports its own extent given this control, and that extent is
					// filtered the same way as the objects.
					rlt.GetExtent(this, out rltMin, out rltMax);

					double diffMinX = rltMin.X - offsetMetres.X;
					double diffMaxX = rltMax.X - offsetMetres.X;

					double diffMinY = rltMin.Y - offsetMetres.Y;
					double diffMaxY = rltMax.Y - offsetMetres.Y;

					if (
							(Math.Abs(diffMinX) < m_ZoomToFitDistanceMetresRelativeToPinnedObject) &&
							(Math.Abs(diffMaxX) < m_ZoomToFitDistanceMetresRelativeToPinnedObject) &&
							(Math.Abs(diffMinY) < m_ZoomToFitDistanceMetresRelativeToPinnedObject) &&
							(Math.Abs(diffMaxY) < m_ZoomToFitDistanceMetresRelativeToPinnedObject)
						)
					{
						if (rltMin.X < ptCoMin.X)
						{
							ptCoMin.X = rltMin.X;
						}
						if (rltMin.Y < ptCoMin.Y)
						{
							ptCoMin.Y = rltMin.Y;
						}
						if (rltMax.X > ptCoMax.X)
						{
							ptCoMax.X = rltMax.X;
						}
						if (rltMax.Y > ptCoMax.Y)
						{
							ptCoMax.Y = rltMax.Y;
						}

					}

					nRunLinesConsidered++;
				}

				if ((nItemsConsidered > 0) || (nRunLinesConsidered > 0))
				{
					bResult = true;
				}
				else
				{
					bResult = false;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}

			return bResult;
		}

		//Calculate origin offset to be half way between the CoMin and CoMax extent points...
		public bool CalculateGlobalOffsetMetresFromExtents()
		{
			// Recomputes the offset, then rebuilds the backdrop geometry whatever the result, so a
			// failed calculation still rebuilds with the reset (0,0) offset.
			bool bResult = false;
			try
			{
				Point2D minObj;
				Point2D maxObj;
				bResult = CalculateGlobalOffsetMetresFromExtents(out minObj, out maxObj);


				//Re-create the backdrop geometry with new offsets applied...
				CreateBackdropGeometryWithGlobalOffsetRemoved();
			}
			catch(Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}

		//Calculate origin offset to be half way between the CoMin and CoMax extent points...
		public bool CalculateGlobalOffsetMetresFromExtents(out Point2D ptCoMin, out Point2D ptCoMax)
		{
			// The outputs are overwritten by CalculateObjectExtents even on failure, so callers
			// should check the return value before using them.
			bool bResult = false;
			ptCoMin = new Point2D(0, 0);
			ptCoMax = new Point2D(0, 0);
			try
			{
				if (CalculateObjectExtents(out ptCoMin, out ptCoMax))
				{
					// Midpoint of the extents. For example, min (-50,10) and max (150,90) give an
					// offset of (50,50). The float literal is widened to double.
					m_GlobalOffsetMetres.X = (ptCoMin.X + ptCoMax.X) / 2.0f;
					m_GlobalOffsetMetres.Y = (ptCoMin.Y + ptCoMax.Y) / 2.0f;
					bResult = true;
				}
				else
				{
					//At least reset to zero to avoid large jumps and lost items
					m_GlobalOffsetMetres = new Point2D(0, 0);
					// Returning false tells callers that the zero offset is a fallback, not a
					// computed value.
					bResult = false;
				}
			}
			catch (Exception ex)
			{
				WindowsEvent.Log(ex);
			}
			return bResult;
		}
	}
}
