/*
 * Holds one result slip surface: its outline points, identifiers, factor of safety, sample and
 * iteration numbers, result type and a SurfaceMetrics object. GetSurfMetricValue maps a metric
 * enum value to a single number taken from FOS, iteration_num or surf_metrics. IDText builds a
 * display label by checking these cases in order: global min, user-defined, altered and
 * auto-query, then plain computed.
 */
using System.Collections.Generic;
using devDept.Geometry;

namespace Slide3
{
	#region ResultSurfaceOutline Class
	public class ResultSurfaceOutline
	{
		#region enum
		// for all result window
		public enum AllResultType
		{
			COMPUTED = 0,
			USERDEFINED,
			AUTOQUERY,
			/// <summary>
			/// NUM_ALL_RESULT_TYPE equals 3, which is the number of members listed before it.
			/// </summary>
			NUM_ALL_RESULT_TYPE
		};
		#endregion

		#region static variable
		public static readonly string GLOBAL_MIN_STRING = "Global Min";
		public static readonly string DETERMINISTIC_GLOBAL_MIN_STRING = "Deterministic Global Min";
		public static readonly string AUTOQUERY_STRING = "Misc Surface";

		#endregion

		#region Fields
		public List<Point3D> pts;
		private double _iteration_num = 0;
		private int _sample_num;
		private double _fos;
		private int _id;
		private int _queryID;
		private string _surfname;
		internal AllResultType _resultType;
		public Point3D _rotationCenter;

		public string userName;
		public string userID;
		internal bool _isAltered;
		#endregion

		#region Constructors
		//** Constructor
		public ResultSurfaceOutline()
		{
			pts = new List<Point3D>();
			// The constructor sets the factor of safety, the ID, the query ID and the sample
			// number to -1.
			_fos = -1;
			_id = -1;
			_queryID = -1;
			_surfname = "";
			_sample_num = -1;
			_rotationCenter = new Point3D();
			_isAltered = false;
			_resultType = AllResultType.COMPUTED;
			_iteration_num = 0;

		}//** Constructor END.
		#endregion

		#region Result Window

		#region Sort List


		/// <summary>
		/// Any metric that is not listed returns -1. The FOS and iteration cases work without
		/// surf_metrics, but every other listed case needs surf_metrics to be assigned first.
		/// </summary>
		public double GetSurfMetricValue(eSurfaceMetricType metric)
		{

			switch (metric)
			{
				case eSurfaceMetricType.SMF_FOS:
					return this.FOS;
				case eSurfaceMetricType.SMF_DIRECTION_DEG:
					return surf_metrics.slip_direction_deg;
				case eSurfaceMetricType.SMF_TOTAL_VOLUME:
					return surf_metrics.total_volume;
				case eSurfaceMetricType.SMF_TOTAL_WEIGHT:
					return surf_metrics.total_weight;
				case eSurfaceMetricType.SMF_MAX_ELEV:
					return surf_metrics.surf_max_elev;
				case eSurfaceMetricType.SMF_MIN_ELEV:
					return surf_metrics.surf_min_elev;
				case eSurfaceMetricType.SMF_AREA:
					return surf_metrics.slip_area;
				case eSurfaceMetricType.SMF_ITERATION:
					// iteration_num is a double, so it is returned without conversion, just like
					// the metrics.
					return iteration_num;
				case eSurfaceMetricType.SMF_CENTROID_X:
					return surf_metrics.slip_centroid_x;
				case eSurfaceMetricType.SMF_CENTROID_Y:
					return surf_metrics.slip_centroid_y;
				case eSurfaceMetricType.SMF_CENTROID_Z:
					return surf_metrics.slip_centroid_z;
				case eSurfaceMetricType.SMF_MAX_DEPTH:
					return surf_metrics.surf_max_depth;
				case eSurfaceMetricType.SMF_SRCH_REGION:
					return surf_metrics.srch_region;
				default:
					return -1;
			}



		}

		#endregion
   
		/// <summary>
		/// Gets the surf metrics.
		/// </summary>
		public SurfaceMetrics surf_metrics { get; set; }
		public double iteration_num
		{
			get { return _iteration_num; }
			set
			{
				_iteration_num = value;
			}
		}
		public int sample_num
		{
			get { return _sample_num; }
			set
			{
				_sample_num = value;
			}
		}
		public double FOS
		{
			get { return _fos; }
			set
			{
				_fos = value;
			}
		}
		public int ID
		{
			get { return _id; }
			set
			{
				_id = value;
			}
		}
		public int QueryID
		{
			get { return _queryID; }
			set
			{
				_queryID = value;
			}
		}
		public string surfname
		{
			get { return _surfname; }
			set
			{
				_surfname = value;
			}
		}
		public bool IsGlobalMin
		{
			// A surface counts as the global minimum when its ID is equal to
			// SurfaceResultNode.GLOBAL_MIN_All_RESULT_ID, whatever its result type is.
			get { return _id == SurfaceResultNode.GLOBAL_MIN_All_RESULT_ID; }
		}
		
		public string IDText
		{
			get
			{
				// The global-min check comes first, so a global-min surface always shows
				// GLOBAL_MIN_STRING, even if it is user-defined or altered.
				if (IsGlobalMin)
					return GLOBAL_MIN_STRING;

				if (IsUserDefined)
				{
					if (surfname != "")
						return surfname;
					// A user-defined surface never shows its numeric ID. Example: with an empty
					// surfname, a userName of "A" and IsAltered set to true, the label is "A
					// Altered".
					string prefix = userName;
					if (IsAltered)
						prefix = userName + " Altered";
					return prefix;
				}

				if (IsAltered)
				{
					if (surfname != "")
						return surfname;
					// Example: a computed surface that is altered, has ID 7 and has an empty
					// surfname shows "Altered 7".
					return "Altered " + ID.ToString();
				}

				if (IsAutoQuery)
				{
					if (surfname != "")
						return surfname;
					// Example: an auto-query surface with ID 5 and an empty surfname shows "Misc
					// Surface 5".
					return AUTOQUERY_STRING + " " + ID.ToString();
				}

				if (surfname != "" || surfname == null)
					return surfname;
				// A computed surface that is not altered shows its numeric ID only when surfname
				// is empty.
				return ID.ToString();
			}
		}
		/// <summary>
		/// Sort based only on this
		/// </summary>
		public string IDForSort
		{
			// This returns the stored name, not IDText, so the global-min, altered and auto-query
			// labels have no effect on sorting.
			get { return _surfname; }
		}
		public AllResultType ResultType
		{
			get{return _resultType;}
			set { _resultType = value; }
		}
		public Point3D RotationCenter
		{
			get { return _rotationCenter; }
		}
		public string UserID
		{
			get { return userID; }
		}

		public bool IsAltered
		{
			get { return _isAltered; }
			set { _isAltered = value; }
		}

		public bool IsUserDefined
		{
			get { return _resultType == AllResultType.USERDEFINED; }
		}

		public bool IsAutoQuery
		{
			get { return _resultType == AllResultType.AUTOQUERY; }
		}
	}



	#endregion

	#endregion
}
