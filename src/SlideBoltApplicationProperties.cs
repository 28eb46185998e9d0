/*
 * Extends bolt application properties with four geotextile segment "anchored" flags and an RSPile
 * rotation, each with change notification. The copy constructor, two readers and one writer keep
 * these fields in a fixed order: four flags, then the rotation. The binary reader reads them only
 * for files at or past a version and not for rs3 files. The hierarchical reader always reads the
 * flags but reads the rotation only when the file's geometry-node version allows it.
 * SetFixedSidesForClosestPoint anchors only the segment whose midpoint lies nearest a given point.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;

using devDept.Eyeshot;
using devDept.Eyeshot.Entities;
using devDept.Geometry;


namespace Slide3
{
    public class SlideBoltApplicationProperties : RFC.BoltApplicationProperties
    {
        public enum MultiGeotextileDefinitionType
        {
            XY_ALL_IN_ROW,
            XY_FOUR_ROWS,
            LINE_WIDTH,
        }

        public enum MutliGeotextileFixedSidesType
        {
            NONE,
            ALL,
            PER_SEGMENT,
            CLOSEST_TO_POINT,
            X_SIDE
        }


        /// <summary>
        /// Not set by the default constructor, so it starts at 0.
        /// </summary>
        double _rspile_rotation;
        /// <summary>
        /// One flag per geotextile segment, numbered 1 to 4 in the same order
        /// SetFixedSidesForClosestPoint uses.
        /// </summary>
        bool _geotextile_seg1_anchored;
        bool _geotextile_seg2_anchored;
        bool _geotextile_seg3_anchored;
        bool _geotextile_seg4_anchored;

        // IO Updates
        private const double GEOTEXT_ANCHORS_IO_UPDATE = 2.005;
        /// <summary>
        /// Compared with the hierarchical reader's geometry-node version metadata, whereas
        /// GEOTEXT_ANCHORS_IO_UPDATE is compared with the binary reader's version argument.
        /// </summary>
        private const double RSPILE_ROTATION_IO_UPDATE = 1.001;

        /// <summary>
        /// By default all four segments are anchored and the orientation is flipped.
        /// </summary>
        public SlideBoltApplicationProperties() :base()
        {
            _geotextile_seg1_anchored = true;
            _geotextile_seg2_anchored = true;
            _geotextile_seg3_anchored = true;
            _geotextile_seg4_anchored = true;
            _flipOrientation = true;
        }
    
        /// <summary>
        /// When other is null or only a base instance, the base copy still runs, but the four flags
        /// keep their field defaults (false) and the rotation stays 0, unlike the default
        /// constructor's true flags.
        /// </summary>
        public SlideBoltApplicationProperties(RFC.BoltApplicationProperties other) : base(other)
        {
            // we do not need to initialize other types because they don't exist
            if (other != null && other is SlideBoltApplicationProperties)
            {
                SlideBoltApplicationProperties sbapp = other as SlideBoltApplicationProperties;
        
                _geotextile_seg1_anchored = sbapp._geotextile_seg1_anchored;
                _geotextile_seg2_anchored = sbapp._geotextile_seg2_anchored;
                _geotextile_seg3_anchored = sbapp._geotextile_seg3_anchored;
                _geotextile_seg4_anchored = sbapp._geotextile_seg4_anchored;                
                _rspile_rotation = sbapp._rspile_rotation;
                _flipOrientation = sbapp.FlipOrientation;
                // A single "BoltAppProps" notification follows the full copy, instead of one
                // notification per property.
                this.RaisePropertyChanged("BoltAppProps");
            }
        }

        public double RSPileRotation { 
            get 
            { 
                return _rspile_rotation; 
            }
        
            set 
            { 
                // Notifies only on an exact change of value.
                if (_rspile_rotation != value)
                {
                    _rspile_rotation = value;
                    RaisePropertyChanged("RSPileRotation");
                }
            } 
        }

        public bool GeoTextAnchoredSeg1 { 
            get { return _geotextile_seg1_anchored; }
            set
            {
                // The old value is captured before assignment so the notification can carry both
                // the old and the new value.
                bool old = _geotextile_seg1_anchored;
                if (_geotextile_seg1_anchored != value)
                {
                    _geotextile_seg1_anchored = value;  RaisePropertyChanged("GeoTextAnchoredSeg1", old, value);
                }
            }
        }
        public bool GeoTextAnchoredSeg2 { 
            get { return _geotextile_seg2_anchored;  }
            set
            {
                bool old = _geotextile_seg2_anchored;
                if (_geotextile_seg2_anchored != value)
                {

                    _geotextile_seg2_anchored = value;
                    RaisePropertyChanged("GeoTextAnchoredSeg2", old, value);
                }
            }
        }
        public bool GeoTextAnchoredSeg3 { 
            get { return _geotextile_seg3_anchored; }
            set
            {
                bool old = _geotextile_seg3_anchored;
                if (_geotextile_seg3_anchored != value)
                {
                    _geotextile_seg3_anchored = value; RaisePropertyChanged("GeoTextAnchoredSeg3", old, value);
                }
            }
        }
        public bool GeoTextAnchoredSeg4 { 
            get { return _geotextile_seg4_anchored; } 
            set
            {
                bool old = _geotextile_seg4_anchored;
                if (_geotextile_seg4_anchored != value)
                {
                    _geotextile_seg4_anchored = value; RaisePropertyChanged("GeoTextAnchoredSeg4", old, value);
                }
            }
        }

        public override void fromSerialObject(BinaryReader reader, double version, Dictionary<string, object> idToObjectMap,bool is_rs3_file)
        {
            base.fromSerialObject(reader, version, idToObjectMap, is_rs3_file);
            // Older or rs3 files skip this block, so the fields keep their constructor values.
            if (version >= GEOTEXT_ANCHORS_IO_UPDATE && !is_rs3_file)
            {
                _geotextile_seg1_anchored = reader.ReadBoolean();
                _geotextile_seg2_anchored = reader.ReadBoolean();
                _geotextile_seg3_anchored = reader.ReadBoolean();
                _geotextile_seg4_anchored = reader.ReadBoolean();
                // The rotation is read inside the same version gate as the flags.
                _rspile_rotation = reader.ReadDouble();
            }
        }

        public override void fromSerialObject(RFC.SerialHierarchicalObjectElement shObject, RFC.SerialHierarchicalDocumentWithMetadata shDoc)
        {
            base.fromSerialObject(shObject, shDoc);

            double fileGeoVersion = shDoc.getVersionMetadata("SLIDE3_GEOMETRY_NODE_VERSION_LABEL");

            // The flags are read unconditionally, in the exact order toSerialObject writes them.
            _geotextile_seg1_anchored = shObject.ReadBoolean();
            _geotextile_seg2_anchored = shObject.ReadBoolean();
            _geotextile_seg3_anchored = shObject.ReadBoolean();
            _geotextile_seg4_anchored = shObject.ReadBoolean();

            // For files whose geometry version is below 1.001, the rotation keeps its constructor
            // value.
            if(RSPILE_ROTATION_IO_UPDATE <= fileGeoVersion)
            {
                _rspile_rotation = shObject.ReadDouble();
            }
        }


        public override RFC.SerialHierarchicalObjectElement toSerialObject(RFC.SerialHierarchicalObjectElement shObject, RFC.SerialHierarchicalDocumentWithMetadata shDoc)
        {
            base.toSerialObject(shObject, shDoc);
            shObject.Write(_geotextile_seg1_anchored);
            shObject.Write(_geotextile_seg2_anchored);
            shObject.Write(_geotextile_seg3_anchored);
            shObject.Write(_geotextile_seg4_anchored);
            // The rotation is always written last, so the reader's version check only decides
            // whether this trailing value is consumed.
            shObject.Write(_rspile_rotation);

            return shObject;
        }

        /// <summary>
        /// Measures the distance from pt to the midpoint of each of four segments: primary
        /// start–end, primary end–secondary start, secondary start–end, and primary start–secondary
        /// end. Only the nearest segment stays anchored. Example: primary (0,0,0)→(2,0,0) and
        /// secondary (2,2,0)→(0,2,0) give midpoints (1,0,0), (2,1,0), (1,2,0) and (1,1,0). For pt
        /// (1,-1,0) the distances are 1, 2.24, 3 and 2, so only segment 1 is anchored.
        /// </summary>
        public bool SetFixedSidesForClosestPoint(Point3D pt)
        {
            double minDist = double.MaxValue;

            int closestIdx = -1;
            // If any of the four endpoints is null, closestIdx stays -1 and every flag ends up
            // false.
            if(PrimaryPath.StartPoint != null && 
                PrimaryPath.EndPoint != null && 
                SecondaryPath.StartPoint != null && 
                SecondaryPath.EndPoint != null)
            {
                ///1
                Point3D centroid = (PrimaryPath.StartPoint + PrimaryPath.EndPoint)/2.0;
                double dist = pt.DistanceTo(centroid);

                // The comparison is strict, so on a tie the earlier segment keeps the win.
                if(dist < minDist)
                {
                    minDist = dist;
                    closestIdx = 0;
                }

                //2
                centroid = (PrimaryPath.EndPoint + SecondaryPath.StartPoint) / 2.0;
                dist = pt.DistanceTo(centroid);

                if (dist < minDist)
                {
                    minDist = dist;
                    closestIdx = 1;
                }

                //3
                centroid = (SecondaryPath.StartPoint + SecondaryPath.EndPoint) / 2.0;
                dist = pt.DistanceTo(centroid);

                if (dist < minDist)
                {
                    minDist = dist;
                    closestIdx = 2;
                }

                //4
                centroid = (PrimaryPath.StartPoint + SecondaryPath.EndPoint) / 2.0;
                dist = pt.DistanceTo(centroid);

                if (dist < minDist)
                {
                    minDist = dist;
                    closestIdx = 3;
                }
            }

            // All flags are cleared first, and they are written as fields directly, so no
            // property-change notification fires here.
            _geotextile_seg1_anchored = _geotextile_seg2_anchored = _geotextile_seg3_anchored = _geotextile_seg4_anchored = false;

            switch (closestIdx)
            {
                case 0:
                    _geotextile_seg1_anchored = true;
                    break;
                case 1:
                    _geotextile_seg2_anchored = true;
                    break;
                case 2:
                    _geotextile_seg3_anchored = true;
                    break;
                case 3:
                    _geotextile_seg4_anchored = true;
                    break;
                default:
                    break;
            }
            // Returns true in every case, including when no segment was chosen.
            return true;
        }

    }
}
