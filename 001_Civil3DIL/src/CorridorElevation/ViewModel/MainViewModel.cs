/*
 * Builds a dialog that writes elevation labels along Civil 3D corridors, and runs it when OK is
 * pressed. The dialog lists the drawing's corridors and the subassemblies of the checked
 * corridors, all checked at first, plus the link codes those subassemblies use. Changing the
 * corridor selection rebuilds the subassembly and link-code lists. On OK, ExecuteRoadToElevation
 * walks each checked corridor's baselines and regions and adds temporary sample stations. At each
 * station CreateNewSectionText gathers the link points that pass the subassembly and link-code
 * filters, and AddText places one rotated DBText per point, tagged with XData that a later run
 * uses to erase the old labels.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.Civil.ApplicationServices;
using Autodesk.Civil.DatabaseServices;
using Civil3DIL.Core.BaseVM;
using Civil3DIL.Core.CivilWrappers;
using Civil3DIL.Core.Commands;
using Civil3DIL.CorridorElevation.Model;
using Civil3DIL.CorridorElevation.View;
using Civil3DIL.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Input;
using C3DApp = Autodesk.Civil.ApplicationServices.CivilApplication;

namespace Civil3DIL.CorridorElevation.ViewModel
{
	public class MainViewModel : BaseViewModel
	{
		#region XDatas

		/// <summary>
		/// XData application name. Together with the corridor name it tags every label written, and
		/// the same pair is what DeleteByXData matches when earlier labels are erased.
		/// </summary>
		private const string appName = "Jalnelor Corridor Elevation";

		#endregion XDatas

		#region Local Parameters

		/// <summary>
		/// Created on first use by the CivilDBAccess property below, so every database call in this
		/// class shares one instance.
		/// </summary>
		CivilDBAccess _civilDBAccess;

		string _title = "Corridor elevations";
		ObservableCollection<CivilCorridor> _corridorList = new ObservableCollection<CivilCorridor>();
		ObservableCollection<CivilSubAssembly> _subAssemblyList = new ObservableCollection<CivilSubAssembly>();
		ObservableCollection<CorridorSectionType> _corridorSectionTypesList  = new ObservableCollection<CorridorSectionType>();
		ObservableCollection<string> _includeCivilLinkCodes = new ObservableCollection<string>();
		string _selectedIncludeLink;
		ObservableCollection<string> _excludeCivilLinkCodes = new ObservableCollection<string>();
		string _selectedExcludeLink ;
		ObservableCollection<string> _layerNames = new ObservableCollection<string>();
		int _currentLayerIndex ;
		string _currentLayer ;
		/// <summary>
		/// Multiplied by the drawing scale in AddText to give the text height. It is also the
		/// default gap between a point and its label in CreateNewSectionText.
		/// </summary>
		double _textHeight = 1;
		/// <summary>
		/// Gap between a point and its label, read only when UseUserOffset is true; otherwise
		/// TextHeight is used as the gap.
		/// </summary>
		double _textOffset = 0;
		bool _useUserOffset;
		/// <summary>
		/// Applied as the alignment's StationIndexIncrement while labels are written. InitDialog
		/// sets it to 20.
		/// </summary>
		double _frequency;
		public CivilDBAccess CivilDBAccess
		{
			get
			{
				if (_civilDBAccess == null)
				{
					_civilDBAccess = new CivilDBAccess();
				}

				return _civilDBAccess;
			}
		}

		public string Title
		{
			get
			{
				return _title;
			}
			set
			{
				_title = value;
				OnPropertyChanged("Title");
			}
		}

		public ObservableCollection<CivilCorridor> CorridorList
		{
			get
			{
				return _corridorList;
			}
			set
			{
				_corridorList = value;
				OnPropertyChanged("CorridorList");
			}
		}

		public ObservableCollection<CivilSubAssembly> SubAssemblyList
		{
			get
			{
				return _subAssemblyList;
			}
			set
			{
				_subAssemblyList = value;
				OnPropertyChanged("SubAssemblyList");
			}
		}

		public ObservableCollection<CorridorSectionType> CorridorSectionTypesList
		{
			get
			{
				return _corridorSectionTypesList;
			}
			set
			{
				_corridorSectionTypesList = value;
				OnPropertyChanged("CorridorSectionTypesList");
			}
		}

		public string SelectedIncludeLink
		{
			get
			{
				return _selectedIncludeLink;
			}
			set
			{
				_selectedIncludeLink = value;
				OnPropertyChanged("SelectedIncludeLink");
			}
		}

		public ObservableCollection<string> IncludeCivilLinkCodes
		{
			get
			{
				return _includeCivilLinkCodes;
			}
			set
			{
				_includeCivilLinkCodes = value;
				OnPropertyChanged("IncludeCivilLinkCodes");
			}
		}

		public string SelectedExcludeLink
		{
			get
			{
				return _selectedExcludeLink;
			}
			set
			{
				_selectedExcludeLink = value;
				OnPropertyChanged("SelectedExcludeLink");
			}
		}

		public ObservableCollection<string> ExcludeCivilLinkCodes
		{
			get
			{
				return _excludeCivilLinkCodes;
			}
			set
			{
				_excludeCivilLinkCodes = value;
				OnPropertyChanged("ExcludeCivilLinkCodes");
			}
		}

		public int CurrentLayerIndex
		{
			get
			{
				return _currentLayerIndex;
			}
			set
			{
				_currentLayerIndex = value;
				OnPropertyChanged("CurrentLayerIndex");
			}
		}

		public string CurrentLayer
		{
			get
			{
				return _currentLayer;
			}
			set
			{
				_currentLayer = value;
				OnPropertyChanged("CurrentLayer");
			}
		}

		public ObservableCollection<string> LayerNames
		{
			get
			{
				return _layerNames;
			}
			set
			{
				_layerNames = value;
				OnPropertyChanged("LayerNames");
			}
		}

		public double TextHeight
		{
			get
			{
				return _textHeight;
			}
			set
			{
				_textHeight = value;
				OnPropertyChanged("TextHeight");
			}
		}

		public double TextOffset
		{
			get
			{
				return _textOffset;
			}
			set
			{
				_textOffset = value;
				OnPropertyChanged("TextOffset");
			}
		}

		public bool UseUserOffset
		{
			get
			{
				return _useUserOffset;
			}
			set
			{
				_useUserOffset = value;
				OnPropertyChanged("UseUserOffset");
			}
		}

		public double Frequency
		{
			get
			{
				return _frequency;
			}
			set
			{
				_frequency = value;
				OnPropertyChanged("Frequency");
			}
		}

		/// <summary>
		/// Its IsSelected flag, true by default, makes ExecuteRoadToElevation delete the labels
		/// tagged for a corridor before new ones are written.
		/// </summary>
		public Property IsErasePreviousElevations { get; set; }

		#endregion Local Parameters

		#region Constructor

		public MainViewModel()
		{
			InitDialog();
		}

		#endregion Constructor

		#region Functions

		/// <summary>
		/// The order matters: corridors are loaded first because the subassembly and link-code
		/// lists are built from the corridors checked at that moment.
		/// </summary>
		private void InitDialog()
		{
			UpdateCorridorsList();
			UpdateSubAssembliesList();

			TextHeight = 1;
			TextOffset = 0;

			GetLinkCodes();

			GetAllLayers();

			IsErasePreviousElevations = new Property
			{
				Name = "IsErasePreviousElevations",
				DisplayName = "Erase Previous Elevations",
				IsSelected = true
			};

			SetTextPlacmentTypes();

			Frequency = 20;
		}

		/// <summary>
		/// Returns an empty string when the input is valid; each problem adds one line. At present
		/// only the case where no corridor is checked is reported.
		/// </summary>
		private string ValidateCommandArg()
		{
			string str = string.Empty;

			if (CorridorList.Where(x => x.IsSelected).Count() == 0)
			{
				str += "Select one or more corridors." + Environment.NewLine;
			}

			return str;
		}

		/// <summary>
		/// The transaction from GetTransaction is disposed by the using block only when it is new,
		/// because using on null disposes nothing. The alignment's StationIndexIncrement is swapped
		/// for Frequency per baseline and restored after all its regions are done.
		/// </summary>
		private void ExecuteRoadToElevation()
		{
			bool isNewTransaction = false;

			var tr = CivilDBAccess.GetTransaction(ref isNewTransaction);
			using (isNewTransaction ? tr : null)
			{
				foreach (var corridor in CorridorList.Where(x => x.IsSelected))
				{
					// One XData buffer per corridor, holding the app name and the corridor's name,
					// is shared by all texts written for it.
					var resultBufferXData = CivilDBAccess.CreateXData(appName, new List<string> { corridor.Name });

					if (IsErasePreviousElevations.IsSelected)
					{
						CivilDBAccess.DeleteByXData(appName, new List<string> { corridor.Name });
					}

					var oCorridor = CivilDBAccess.GetObjectById(OpenMode.ForWrite, corridor.ObjectId) as Corridor;

					if (oCorridor != null)
					{
						foreach (Baseline oBaseline in oCorridor.Baselines)
						{
							Autodesk.Civil.DatabaseServices.Alignment oAlignment = CivilDBAccess.GetObjectById(OpenMode.ForWrite, oBaseline.AlignmentId) as Autodesk.Civil.DatabaseServices.Alignment;
							var oProfile = CivilDBAccess.GetObjectById(OpenMode.ForRead, oBaseline.ProfileId);

							// Saved so that the alignment gets its own increment back once this
							// baseline's regions are done.
							double oldStationIndexIncrement = oAlignment.StationIndexIncrement;

							oAlignment.StationIndexIncrement = Frequency;

							foreach (BaselineRegion oBaselineRegion in oBaseline.BaselineRegions)
							{
								// The user's own stations are noted first, so that only the
								// stations added here are taken off again.
								double[] userStations = oBaselineRegion.AdditionalStations();

								// After this call the region's additional stations hold both the
								// user's stations and the temporary ones. For example, a region
								// from 100 to 200 with applied assemblies at 100, 120, 140 and 200
								// gains 100.001, 199.999, 120 and 140.
								CreateAdditionalStations(oBaselineRegion, oBaseline);

								double[] stationSorted = oBaselineRegion.AdditionalStations();

								AppliedAssembly _oAppliedAssembly;

								// Errors are gathered for the whole region so that one message
								// window lists every station with no applied assembly, instead of
								// one window per station.
								string logErrorGetAssemblyAtStation = string.Empty;

								// RegionStart
								try
								{
									// The assembly is looked up at the exact region start, but the
									// label is placed 0.001 further on, inside the region.
									_oAppliedAssembly = oBaseline.GetAppliedAssemblyAtStation(oBaselineRegion.StartStation);
									CreateNewSectionText(oAlignment, oBaseline, _oAppliedAssembly, oBaselineRegion.StartStation + 0.001, resultBufferXData);
								}
								catch
								{
									logErrorGetAssemblyAtStation += string.Format("No applied assembly at station {0}." + Environment.NewLine, oBaselineRegion.StartStation);
								}

								// RegionEnd
								try
								{
									_oAppliedAssembly = oBaseline.GetAppliedAssemblyAtStation(oBaselineRegion.EndStation);
									// Mirror of the start case: the assembly is taken at the exact
									// end and the label is placed 0.001 before it.
									CreateNewSectionText(oAlignment, oBaseline, _oAppliedAssembly, oBaselineRegion.EndStation - 0.001, resultBufferXData);
								}
								catch
								{
									logErrorGetAssemblyAtStation += string.Format("No applied assembly at station {0}." + Environment.NewLine, oBaselineRegion.EndStation);
								}

								// The first and last stations, 0.001 inside the region's start
								// and end, are labelled above.
								for (int z = 1; z < stationSorted.Length - 1; z++)
								{
									try
									{
										_oAppliedAssembly = oBaseline.GetAppliedAssemblyAtStation(stationSorted[z]);
										CreateNewSectionText(oAlignment, oBaseline, _oAppliedAssembly, stationSorted[z], resultBufferXData);
									}
									catch
									{
										logErrorGetAssemblyAtStation += string.Format("No applied assembly at station {0}." + Environment.NewLine, stationSorted[z]);
									}
								}
								if (logErrorGetAssemblyAtStation.Length > 0)
								{
									Message(logErrorGetAssemblyAtStation);
								}
								// The temporary stations are taken off again, so the region keeps
								// only the user's stations after the command.
								RemoveAdditionalStations(oBaselineRegion, userStations);
							}
							oAlignment.StationIndexIncrement = oldStationIndexIncrement;
						}
					}
				}
				// The commit and dispose only happen when GetTransaction opened a new transaction.
				// Otherwise the transaction belongs to the caller.
				if (isNewTransaction)
				{
					tr.Commit();
				}
			}
		}

		/// <summary>
		/// Case-insensitive match of a name against the checked subassemblies; unchecked entries
		/// never match.
		/// </summary>
		private bool CheckSubList(string cSubName)
		{
			foreach (var sublist in SubAssemblyList)
			{
				if (sublist.IsSelected)
				{
					if (String.Compare(sublist.Name, cSubName, true) == 0)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// A link passes when one of its codes equals the include code and none equals the exclude
		/// code, both compared in upper case. For example, codes {"Top", "Datum"} with include
		/// "datum" and exclude "&lt;NONE&gt;" pass. With exclude "Top" they fail, because the
		/// exclude check runs second and overrides.
		/// </summary>
		private bool bPave(CalculatedLink oLink1, string cIncLink, string cExcLink)
		{
			bool bHasPaveID = false;
			for (int i2 = 0; i2 < oLink1.CorridorCodes.Count; i2++)
			{
				if (oLink1.CorridorCodes.ElementAt(i2).ToUpper() == cIncLink.ToUpper())
				{
					bHasPaveID = true;
					break;
				}
			}
			for (int i2 = 0; i2 < oLink1.CorridorCodes.Count; i2++)
			{
				if (oLink1.CorridorCodes.ElementAt(i2).ToUpper() == cExcLink.ToUpper())
				{
					bHasPaveID = false;
					break;
				}
			}
			return bHasPaveID;
		}

		/// <summary>
		/// Adds a point unless the list already holds one within 0.15 in offset and 0.01 in
		/// elevation. On an empty list the point is added first, then matches itself in the loop
		/// and the method returns, so it is stored once. For example, with (off 2.00, z 10.00)
		/// stored, (2.10, 10.005) is dropped but (2.10, 10.02) is kept.
		/// </summary>
		private void AddPoint(Point3d worldPoint, Point3d sectionPoint, ref List<OffsetPoint> offsetPointsList)
		{
			if (offsetPointsList.Count == 0)
			{
				offsetPointsList.Add(new OffsetPoint(worldPoint.X, worldPoint.Y, worldPoint.Z, sectionPoint.Y));
			}
			foreach (OffsetPoint oPoint in offsetPointsList)
			{
				if (Math.Abs(oPoint.dOff - sectionPoint.Y) < .15 && Math.Abs(oPoint.dZ - worldPoint.Z) < .01)
				{
					return;
				}
			}
			offsetPointsList.Add(new OffsetPoint(worldPoint.X, worldPoint.Y, worldPoint.Z, sectionPoint.Y));
		}

		/// <summary>
		/// Works in two phases. The first collects the points of links that pass the filters into
		/// offsetPointsList. The second sorts them by offset and writes one label per point at this
		/// station. Errors in either phase are shown in a message box. A failure in the first phase
		/// still lets the second label whatever points were gathered.
		/// </summary>
		private void CreateNewSectionText(Autodesk.Civil.DatabaseServices.Alignment oAlignment, Baseline oBaseline, AppliedAssembly oAppliedAssembly, double currentAppliedAssemblyStation, ResultBuffer resultBufferXData)
		{
			List<OffsetPoint> offsetPointsList = new List<OffsetPoint>();
			try
			{
				for (int i = 0; i < oAppliedAssembly.GetAppliedSubassemblies().Count; i++)
				{
					var oAppliedSubassembly = oAppliedAssembly.GetAppliedSubassemblies()[i];
					bool isNewTransaction = false;
					// Shares a caller's open transaction if there is one. A transaction opened
					// here is committed at once, since it is only needed to read the subassembly's
					// name.
					var acTrans = CivilDBAccess.GetTransaction(ref isNewTransaction);
					Subassembly subAssDef = acTrans.GetObject(oAppliedSubassembly.SubassemblyId, OpenMode.ForRead) as Autodesk.Civil.DatabaseServices.Subassembly;

					if (isNewTransaction)
						acTrans.Commit();

					// The name match here is exact and case-sensitive, unlike CheckSubList.
					if (SubAssemblyList.Where(x => x.IsSelected && x.Name == subAssDef.Name).Count() > 0)
					{
						for (int ii = 0; ii < oAppliedSubassembly.Links.Count; ii++)
						{
							var oLink1 = oAppliedSubassembly.Links.ElementAt(ii);
							if (oLink1 != null)
							{
								if (bPave(oLink1, SelectedIncludeLink, SelectedExcludeLink))
								{
									// Despite its name, this holds the mean of the Y components of
									// the link's calculated points, used below to nudge each point
									// toward that mean.
									double oGroundElevation = 0;

									for (int iCalcPoint = 0; iCalcPoint < oLink1.CalculatedPoints.Count; iCalcPoint++)
									{
										oGroundElevation += oLink1.CalculatedPoints.ElementAt(iCalcPoint)
											.StationOffsetElevationToBaseline.Y;
									}
									oGroundElevation = oGroundElevation / oLink1.CalculatedPoints.Count;

									for (int iCalcPoint = 0; iCalcPoint < oLink1.CalculatedPoints.Count; iCalcPoint++)
									{
										Point3d oPointCorridor = oLink1.CalculatedPoints.ElementAt(iCalcPoint)
											.StationOffsetElevationToBaseline;

										var oPointWorld = oBaseline.StationOffsetElevationToXYZ(oPointCorridor);

										// Each Y is shifted by 0.000001 toward the mean. For
										// example, with Ys of 2 and 4 (mean 3), they become
										// 2.000001 and 3.999999. The world point was computed
										// before the shift, so only the stored offset changes.
										if (oPointCorridor.Y > oGroundElevation)
										{
											oPointCorridor = new Point3d(oPointCorridor.X, oPointCorridor.Y - .000001, oPointCorridor.Z);
										}
										else
										{
											oPointCorridor = new Point3d(oPointCorridor.X, oPointCorridor.Y + .000001, oPointCorridor.Z);
										}
										AddPoint(oPointWorld, oPointCorridor, ref offsetPointsList);
									}
									oLink1.Dispose();
								}
							}
						}
					}
					oAppliedSubassembly.Dispose();
					subAssDef.Dispose();
				}
			}
			catch (Autodesk.Civil.CivilException ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
			try
			{
				if (offsetPointsList.Count == 0)
				{
					return;
				}

				// Sorted by offset so that each label can be compared with its neighbour in the
				// placement loop below.
				offsetPointsList = offsetPointsList.OrderBy(p => p.dOff).ToList();

				// Math.Atan(1) is π/4, so the multiples used here are π/2, π, 3π/2 and 2π.
				var defaultAngle = Math.Atan(1) * 2;

				double x = -1;
				double y = -1;

				// PointLocation is only called while the station minus 0.01 is before the
				// alignment end. Past that point x and y stay −1 and the angle stays π/2, so the
				// rotation below comes out as 2π.
				if (currentAppliedAssemblyStation - 0.01 < oAlignment.EndingStation)
				{
					oAlignment.PointLocation(currentAppliedAssemblyStation, 0, 0, ref x, ref y, ref defaultAngle);
				}

				// The rotation is 2π minus (angle − π/2), and values strictly between π/2 and 3π/2
				// are turned by π. For example, a returned angle of 3π/2 gives 2π − π = π, which
				// lies in that range and becomes 2π. An angle of π gives 3π/2, which is not
				// strictly inside and is kept.
				defaultAngle = (Math.Atan(1) * 8) - (defaultAngle - (Math.Atan(1) * 2));

				if (defaultAngle > (Math.Atan(1) * 2) && defaultAngle < (Math.Atan(1) * 6))
				{
					defaultAngle = defaultAngle + (Math.Atan(1) * 4);
				}

				OffsetPoint oOffsetPoint_Z_prev = null;
				double currOffset = double.MinValue;
				double adjustedOffset = 0;

				// Distance between each point and its label along the offset. It is TextHeight
				// unless the user's own offset is turned on.
				double increment = TextHeight;

				double drawingScale = C3DApp.ActiveDocument.Settings.DrawingSettings
						   .UnitZoneSettings.DrawingScale;

				if (UseUserOffset)
				{
					increment = TextOffset;
				}

				foreach (OffsetPoint oOffsetPoint_Z_curr in offsetPointsList)
				{
					// By default the label moves toward the baseline. For example, with increment
					// 1, offset 3 gives 2 and offset −3 gives −2.
					if (oOffsetPoint_Z_curr.dOff >= 0)
					{
						adjustedOffset = oOffsetPoint_Z_curr.dOff - increment;
					}
					else
					{
						adjustedOffset = oOffsetPoint_Z_curr.dOff + increment;
					}

					if (oOffsetPoint_Z_prev != null)
					{
						// If the shifted label would sit within 1.1 drawing scales of the previous
						// point's offset, it is moved to the other side. For example, with
						// increment 1 and scale 1, points at 3 and 4 give 2, then 3; 3 is within
						// 1.1 of 3, so the second label goes to 5.
						if (Math.Abs(adjustedOffset - (oOffsetPoint_Z_prev.dOff)) < (drawingScale * 1.1))
						{
							adjustedOffset = oOffsetPoint_Z_curr.dOff + increment;
						}
					}
					// currOffset is set at the end of each pass, so this second check runs from
					// the second point on, always with a previous point, and repeats the test
					// above.
					if (currOffset != double.MinValue)
					{
						if (Math.Abs(adjustedOffset - (oOffsetPoint_Z_prev.dOff)) < (drawingScale * 1.1))
						{
							adjustedOffset = oOffsetPoint_Z_curr.dOff + increment;
						}
					}

					// The overload without an angle is used, so the rotation computed above holds
					// for every label at this station.
					oAlignment.PointLocation(currentAppliedAssemblyStation, adjustedOffset, ref x, ref y);

					AddText(x, y, oOffsetPoint_Z_curr, defaultAngle, resultBufferXData);

					oOffsetPoint_Z_prev = oOffsetPoint_Z_curr;
					currOffset = adjustedOffset;
				}
			}
			catch (Autodesk.Civil.CivilException ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
			catch (Exception ex)
			{
				System.Windows.MessageBox.Show(ex.Message);
			}
		}

		/// <summary>
		/// Deletes every additional station not in the snapshot taken before
		/// CreateAdditionalStations. The user's own stations stay even if a temporary one had the
		/// same value, because Except compares values.
		/// </summary>
		private void RemoveAdditionalStations(BaselineRegion oBaselineRegion, double[] userStations)
		{
			foreach (double station in oBaselineRegion.AdditionalStations().Except(userStations))
			{
				oBaselineRegion.DeleteStation(station);
			}
		}

		/// <summary>
		/// Reduces a station by whole steps of the frequency while it is still greater than the
		/// frequency. For example, 45 with 20 gives 25, then 5. 40 with 20 gives 20, not 0, because
		/// the loop stops when the value equals the frequency. A station at or below the frequency
		/// is returned as is.
		/// </summary>
		private double CalculateFreqReminder(double station, double freqency)
		{
			double rFreq = station;
			if (station > freqency)
			{
				for (; rFreq > freqency;)
				{
					rFreq = rFreq - freqency;
				}
			}
			return rFreq;
		}

		/// <summary>
		/// Shows each sorted station of the region with its index, one per line, in a message box.
		/// </summary>
		private void PrintStationsList(BaselineRegion oBaselineRegion)
		{
			double[] stationsList = oBaselineRegion.SortedStations();
			string text = string.Empty;
			for (int i = 0; i < stationsList.Length; i++)
			{
				text = text + i.ToString() + "  " + stationsList[i].ToString() + Environment.NewLine;
			}
			System.Windows.MessageBox.Show(text);
		}

		/// <summary>
		/// Adds stations at start + 0.001 and end − 0.001, plus every applied-assembly station
		/// strictly inside the region. Each gets a name of "Jalnelor_" plus a GUID, so the names
		/// never clash.
		/// </summary>
		private void CreateAdditionalStations(BaselineRegion oBaselineRegion, Baseline oBaseline)
		{
			double daStart = oBaselineRegion.StartStation;
			double daEnd = oBaselineRegion.EndStation;
			List<double> listOfStations = new List<double>();

			double[] actualAppliedAssembliesList = oBaselineRegion.AppliedAssemblies.Stations();

			double position = .001;

			listOfStations.Add(daStart + position);
			listOfStations.Add(daEnd - position);

			// add existing Applied assemblies stations
			foreach (double s0 in actualAppliedAssembliesList)
			{
				if (s0 > daStart && s0 < daEnd)
				{
					listOfStations.Add(s0);
				}
			}

			foreach (double a in listOfStations)
			{
				oBaselineRegion.AddStation(a, "Jalnelor_" + Guid.NewGuid().ToString());
			}
		}

		/// <summary>
		/// Returns x, y and angle at the station on the alignment's centre line. If PointLocation
		/// leaves them unchanged, the result is −1, −1 and π/2.
		/// </summary>
		private double[] GetAlingmentStationXYA(Autodesk.Civil.DatabaseServices.Alignment oAlignment, double distance)
		{
			double[] returnDoubles = new double[3];

			var x = -1.0;
			var y = -1.0;
			var angle = Math.Atan(1) * 2;
			oAlignment.PointLocation(distance, 0, 0, ref x, ref y, ref angle);
			returnDoubles[0] = x;
			returnDoubles[1] = y;
			returnDoubles[2] = angle;
			return returnDoubles;
		}

		private void AddText(double dx, double dy, OffsetPoint ofsetPoint_Z, double textAngle, ResultBuffer resultBuffer)
		{
			double drawingScale = C3DApp.ActiveDocument.Settings.DrawingSettings
				.UnitZoneSettings.DrawingScale;

			var oPoint = new Point3d(dx, dy, ofsetPoint_Z.dZ);

			DBText oText = new DBText();
			// The elevation is written with two decimals, for example 12.3 becomes "12.30".
			oText.TextString = ofsetPoint_Z.dZ.ToString("0.00");
			oText.Position = oPoint;
			// With middle justification the AlignmentPoint sets where the text sits, so it is set
			// to the same point as Position.
			oText.HorizontalMode = TextHorizontalMode.TextMid;
			oText.VerticalMode = TextVerticalMode.TextVerticalMid;
			oText.AlignmentPoint = oPoint;
			oText.Layer = CurrentLayer;
			// For example, a drawing scale of 20 with TextHeight 1 gives a text 20 units high.
			oText.Height = drawingScale * TextHeight;
			oText.Rotation = textAngle;
			try
			{
				// If the XData cannot be set, the exception is ignored and the text is still
				// inserted, only without the tag.
				oText.XData = resultBuffer;
			}
			catch
			{
			}
			CivilDBAccess.InsertText(oText);
		}

		/// <summary>
		/// Validates before anything is written. On a validation message the dialog stays open so
		/// the user can change the selection; otherwise the labels are written and the dialog
		/// closes.
		/// </summary>
		private void DialogOk()
		{
			string strMsg = ValidateCommandArg();
			if (ValidateCommandArg().Length > 0)
			{
				System.Windows.MessageBox.Show(strMsg, Resources.cmd_Name_RoadElevation, System.Windows.MessageBoxButton.OK);
				return;
			}
			ExecuteRoadToElevation();
			DialogClose();
		}

		private void DialogClose()
		{
			// Closes the window through a static instance on MainView, so the view must have set
			// it before this command runs.
			MainView._instance.Close();
		}

		/// <summary>
		/// Maps each public property name to its value as text. Indexed properties get
		/// "...indexed...". A name seen twice gets a GUID suffix so Add does not throw. A property
		/// whose getter or ToString throws, including a null value, is left out.
		/// </summary>
		private Dictionary<string, string> GetObjectProperties(object obj)
		{
			Dictionary<string, string> objDictionary = new Dictionary<string, string>();
			foreach (PropertyInfo p in obj.GetType().GetProperties())
			{
				try
				{
					string key = p.Name;
					string value = "...indexed...";
					if (p.GetIndexParameters().Length == 0)
					{
						value = p.GetValue(obj, null).ToString();
					}
					if (objDictionary.ContainsKey(key))
					{
						objDictionary.Add(key + "_" + Guid.NewGuid().ToString(), value);
					}
					else
					{
						objDictionary.Add(key, value);
					}
				}
				catch
				{
				}
			}
			return objDictionary;
		}

		/// <summary>
		/// Writes one "Name: … Value: …" line per entry, tab separated.
		/// </summary>
		private string GetObjectPropertiesPlot(Dictionary<string, string> dic)
		{
			string str = string.Empty;
			foreach (KeyValuePair<string, string> el in dic)
			{
				str += string.Format("Name:\t{0}\t\tValue:\t{1}\n", el.Key, el.Value);
			}
			return str;
		}

		/// <summary>
		/// Shows the message window modally. The handler removes itself from RequestClose before
		/// closing the view, so a later RequestClose does not close it again. OK is returned
		/// whichever way the window closes.
		/// </summary>
		private System.Windows.Forms.DialogResult Message(String str)
		{
			var messageView = new MessageView();

			MessageViewModel context = new MessageViewModel(str);
			EventHandler handler = null;
			handler = delegate
			{
				context.RequestClose -= handler;
				messageView.Close();
			};
			context.RequestClose += handler;

			messageView.DataContext = context;

			if (messageView.ShowDialog() == true)
			{
				return System.Windows.Forms.DialogResult.OK;
			}
			else
			{
				return System.Windows.Forms.DialogResult.OK;
			}
		}

		/// <summary>
		/// Initial placement choices: curves, profile curves and spirals are checked, tangents are
		/// not.
		/// </summary>
		private void SetTextPlacmentTypes()
		{
			CorridorSectionTypesList.Add(new CorridorSectionType { SType = SelectionType.FrequencyAlongCurves, IsSelected = true });
			CorridorSectionTypesList.Add(new CorridorSectionType { SType = SelectionType.FrequencyAlongProfileCurves, IsSelected = true });
			CorridorSectionTypesList.Add(new CorridorSectionType { SType = SelectionType.FrequencyAlongSpirals, IsSelected = true });
			CorridorSectionTypesList.Add(new CorridorSectionType { SType = SelectionType.FrequencyAlongTangents, IsSelected = false });
		}

		/// <summary>
		/// Fills the layer list from the drawing, creating the "SEC_ELEV" layer with colour 7 when
		/// it is missing, and makes that layer the current one.
		/// </summary>
		private void GetAllLayers()
		{
			var DocumentLayersNames = CivilDBAccess.GetDocumentLayersNames();

			foreach (var el in DocumentLayersNames)
			{
				LayerNames.Add(el);
			}
			var elevationLayerName = "SEC_ELEV";

			if (!LayerNames.Contains(elevationLayerName))
			{
				CivilDBAccess.CreateLayer(elevationLayerName, 7, false);
				LayerNames.Add(elevationLayerName);
			}

			if (LayerNames.Contains(elevationLayerName))
			{
				var _index = LayerNames.IndexOf(elevationLayerName);
				if (_index >= 0)
				{
					CurrentLayer = LayerNames.ElementAt(_index);
				}
				else
				{
					CurrentLayer = LayerNames.ElementAt(0);
				}
			}
		}

		/// <summary>
		/// Every corridor starts checked, so on first display all corridors are processed unless
		/// the user unchecks some.
		/// </summary>
		private void UpdateCorridorsList()
		{
			var corridorList = CivilDBAccess.GetCorridors(OpenMode.ForRead);

			CorridorList.Clear();

			foreach (var el in corridorList)
			{
				CorridorList.Add(new CivilCorridor
				{
					Name = el.Name,
					ObjectId = el.ObjectId,
					IsSelected = true,
				});
			}
		}

		/// <summary>
		/// Built only from the checked corridors, and every subassembly starts checked; any earlier
		/// checks are lost on each rebuild.
		/// </summary>
		private void UpdateSubAssembliesList()
		{
			var oCorridorsObjectIds = CorridorList.Where(x => x.IsSelected == true).Select(x => x.ObjectId);

			var subAssemblyList = CivilDBAccess.GetSubAssemblies(oCorridorsObjectIds.ToList(), OpenMode.ForRead);

			SubAssemblyList.Clear();

			foreach (var el in subAssemblyList)
			{
				SubAssemblyList.Add(new CivilSubAssembly
				{
					Name = el.Name,
					ObjectId = el.ObjectId,
					IsSelected = true,
				});
			}
		}

		private void CheckAllSubAssemblies()
		{
			foreach (var el in SubAssemblyList)
			{
				el.IsSelected = true;
			}
		}

		private void CheckAllCorridors()
		{
			foreach (var el in CorridorList)
			{
				el.IsSelected = true;
			}
		}

		private void UnCheckAllSubAssemblies()
		{
			foreach (var el in SubAssemblyList)
			{
				el.IsSelected = false;
			}
		}

		private void UnCheckAllCorridors()
		{
			foreach (var el in CorridorList)
			{
				el.IsSelected = false;
			}
		}

		/// <summary>
		/// Both lists start with "&lt;NONE&gt;", followed by the codes of the checked corridors'
		/// subassemblies. The include code defaults to "Datum" when it is present, otherwise to
		/// "&lt;NONE&gt;". The exclude code defaults to "&lt;NONE&gt;", which is always present.
		/// Each call resets the user's choices.
		/// </summary>
		private void GetLinkCodes()
		{
			ExcludeCivilLinkCodes.Clear();
			IncludeCivilLinkCodes.Clear();
			var oCorridorsObjectIds = CorridorList.Where(x => x.IsSelected == true).Select(x => x.ObjectId);

			var subAssemblyList = CivilDBAccess.GetSubAssemblies(oCorridorsObjectIds.ToList(), OpenMode.ForRead);

			ExcludeCivilLinkCodes.Add("<NONE>");
			IncludeCivilLinkCodes.Add("<NONE>");

			foreach (var el in CivilDBAccess.GetLinkCodes(subAssemblyList))
			{
				ExcludeCivilLinkCodes.Add(el);
				IncludeCivilLinkCodes.Add(el);
			}
			var _index = IncludeCivilLinkCodes.IndexOf("Datum");
			if (_index >= 0)
			{
				SelectedIncludeLink = IncludeCivilLinkCodes.ElementAt(_index);
			}
			else
			{
				SelectedIncludeLink = IncludeCivilLinkCodes.ElementAt(0);
			}

			_index = ExcludeCivilLinkCodes.IndexOf("<NONE>");
			if (_index >= 0)
			{
				SelectedExcludeLink = ExcludeCivilLinkCodes.ElementAt(_index);
			}
			else
			{
				SelectedExcludeLink = ExcludeCivilLinkCodes.ElementAt(0);
			}
		}

		/// <summary>
		/// The default set differs from SetTextPlacmentTypes: here tangents, curves and spirals are
		/// checked, and every other type, profile curves included, is unchecked.
		/// </summary>
		private void CheckDefaultTextPlacment()
		{
			foreach (var el in CorridorSectionTypesList)
			{
				if (el.SType == SelectionType.FrequencyAlongTangents
					|| el.SType == SelectionType.FrequencyAlongCurves
					|| el.SType == SelectionType.FrequencyAlongSpirals)
				{
					el.IsSelected = true;
				}
				else
				{
					el.IsSelected = false;
				}
			}
		}

		private void CheckAllTextPlacment()
		{
			foreach (var el in CorridorSectionTypesList)
			{
				el.IsSelected = true;
			}
		}

		private void UnCheckAllTextPlacment()
		{
			foreach (var el in CorridorSectionTypesList)
			{
				el.IsSelected = false;
			}
		}

		#endregion Functions

		#region Commands

		#region DialogOkCMD

		/// <summary>
		/// Each command below is created on first read and the same instance is returned
		/// afterwards.
		/// </summary>
		DelegateCommand dialogOkCMD;

		public ICommand DialogOkCMD
		{
			get
			{
				if (dialogOkCMD == null)
				{
					dialogOkCMD = new DelegateCommand(DialogOk);
				}

				return dialogOkCMD;
			}
		}

		#endregion DialogOkCMD

		#region DialogCloseCMD

		DelegateCommand dialogCloseCMD;

		public ICommand DialogCloseCMD
		{
			get
			{
				if (dialogCloseCMD == null)
				{
					dialogCloseCMD = new DelegateCommand(DialogClose);
				}

				return dialogCloseCMD;
			}
		}

		#endregion DialogCloseCMD

		#region CorridorSelectionChengedCMD

		DelegateCommand corridorSelectionChengedCMD;

		public ICommand CorridorSelectionChengedCMD
		{
			get
			{
				if (corridorSelectionChengedCMD == null)
				{
					corridorSelectionChengedCMD = new DelegateCommand(CorridorSelectionChenged);
				}

				return corridorSelectionChengedCMD;
			}
		}

		/// <summary>
		/// Rebuilds the subassemblies before the link codes, because the link codes are read from
		/// the rebuilt subassembly set.
		/// </summary>
		private void CorridorSelectionChenged()
		{
			UpdateSubAssembliesList();
			GetLinkCodes();
		}

		#endregion CorridorSelectionChengedCMD

		#region CorridorSubAssembliesSelectAllCMD

		DelegateCommand corridorSubAssembliesSelectAllCMD;

		public ICommand CorridorSubAssembliesSelectAllCMD
		{
			get
			{
				if (corridorSubAssembliesSelectAllCMD == null)
				{
					corridorSubAssembliesSelectAllCMD = new DelegateCommand(CorridorSubAssembliesSelectAll);
				}

				return corridorSubAssembliesSelectAllCMD;
			}
		}

		private void CorridorSubAssembliesSelectAll()
		{
			CheckAllSubAssemblies();
		}

		#endregion CorridorSubAssembliesSelectAllCMD

		#region CorridorSubAssembliesUnSelectAllCMD

		DelegateCommand corridorSubAssembliesUnSelectAllCMD;

		public ICommand CorridorSubAssembliesUnSelectAllCMD
		{
			get
			{
				if (corridorSubAssembliesUnSelectAllCMD == null)
				{
					corridorSubAssembliesUnSelectAllCMD = new DelegateCommand(CorridorSubAssembliesUnSelectAll);
				}

				return corridorSubAssembliesUnSelectAllCMD;
			}
		}

		private void CorridorSubAssembliesUnSelectAll()
		{
			UnCheckAllSubAssemblies();
		}

		#endregion CorridorSubAssembliesUnSelectAllCMD

		#region CorridorSelectAllCMD

		DelegateCommand corridorSelectAllCMD;

		public ICommand CorridorSelectAllCMD
		{
			get
			{
				if (corridorSelectAllCMD == null)
				{
					corridorSelectAllCMD = new DelegateCommand(CorridorSelectAll);
				}

				return corridorSelectAllCMD;
			}
		}

		private void CorridorSelectAll()
		{
			CheckAllCorridors();
		}

		#endregion CorridorSelectAllCMD

		#region CorridorUnSelectAllCMD

		DelegateCommand corridorUnSelectAllCMD;

		public ICommand CorridorUnSelectAllCMD
		{
			get
			{
				if (corridorUnSelectAllCMD == null)
				{
					corridorUnSelectAllCMD = new DelegateCommand(CorridorUnSelectAll);
				}

				return corridorUnSelectAllCMD;
			}
		}

		private void CorridorUnSelectAll()
		{
			UnCheckAllCorridors();
		}

		#endregion CorridorUnSelectAllCMD

		#region TextPlacmentDefaultCMD

		DelegateCommand textPlacmentDefaultCMD;

		public ICommand TextPlacmentDefaultCMD
		{
			get
			{
				if (textPlacmentDefaultCMD == null)
				{
					textPlacmentDefaultCMD = new DelegateCommand(CheckDefaultTextPlacment);
				}

				return textPlacmentDefaultCMD;
			}
		}

		#endregion TextPlacmentDefaultCMD

		#region TextPlacmentAllCMD

		DelegateCommand textPlacmentAllCMD;

		public ICommand TextPlacmentAllCMD
		{
			get
			{
				if (textPlacmentAllCMD == null)
				{
					textPlacmentAllCMD = new DelegateCommand(CheckAllTextPlacment);
				}

				return textPlacmentAllCMD;
			}
		}

		#endregion TextPlacmentAllCMD

		#region TextPlacmentNoneCMD

		DelegateCommand textPlacmentNoneCMD;

		public ICommand TextPlacmentNoneCMD
		{
			get
			{
				if (textPlacmentNoneCMD == null)
				{
					textPlacmentNoneCMD = new DelegateCommand(UnCheckAllTextPlacment);
				}

				return textPlacmentNoneCMD;
			}
		}

		#endregion TextPlacmentNoneCMD

		#endregion Commands
	}
}
