/*
 * Holds the point lists that describe an interslice force function: a user-defined list, a
 * selection list and four preset shapes (constant, half sine, clipped sine, trapezoid). Each list
 * is built by its getter the first time it is read. The constant and sine lists are built by
 * sampling a function through ComputeFunction. Copy clones every point into a receiving object.
 * toXML and fromXML save and restore only the four preset lists. IntersliceForceFunctionPoint is
 * the x and f(x) pair that these lists hold and serialize.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;

using devDept.Geometry;
using RFC;

namespace Slide3
{
    /// <summary>
    /// Represents the Intersice Force Function
    /// </summary>
    public class IntersliceForceFunction : PropertyChangedRaiser
    {
        #region Copy
        /// <summary>
        /// Returns Copy of the IntersliceForceFunction
        /// </summary>
        public static IntersliceForceFunction Copy(IntersliceForceFunction intersliceForceFunctionToCopy, IntersliceForceFunction objectRecieving)
        {
            //Copy all point list
            objectRecieving.userDefinedPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
            // Each source list is read through its getter, which builds that list's defaults on
            // the source if it was still null. Each point is cloned, so the two objects share no
            // point objects.
            foreach (IntersliceForceFunctionPoint pt in intersliceForceFunctionToCopy.userDefinedPoints)
                objectRecieving.userDefinedPoints.Add(pt.clone()); 

            objectRecieving.constantPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
            foreach (IntersliceForceFunctionPoint pt in intersliceForceFunctionToCopy.constantPoints)
                objectRecieving.constantPoints.Add(pt.clone());

            objectRecieving.halfSinPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
            foreach (IntersliceForceFunctionPoint pt in intersliceForceFunctionToCopy.halfSinPoints)
                objectRecieving.halfSinPoints.Add(pt.clone());

            objectRecieving.clippedSinPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
            foreach (IntersliceForceFunctionPoint pt in intersliceForceFunctionToCopy.clippedSinPoints)
                objectRecieving.clippedSinPoints.Add(pt.clone());

            objectRecieving.trapezoidPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
            foreach (IntersliceForceFunctionPoint pt in intersliceForceFunctionToCopy.trapezoidPoints)
                objectRecieving.trapezoidPoints.Add(pt.clone());

            objectRecieving.SelectedPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
            foreach (IntersliceForceFunctionPoint pt in intersliceForceFunctionToCopy.SelectedPoints)
                objectRecieving.SelectedPoints.Add(pt.clone());

            // Returns the same object that was passed in, now filled.
            return objectRecieving;
        }
        #endregion

            #region Functions
        /// <summary>
        /// Computes the points of the specified function given the following parameters.
        /// </summary>
        /// <param name="leftBound">The start of the domain.</param>
        /// <param name="rightBound">The end of the domain.</param>
        /// <param name="lowerLeftBound">The lower limit of the range within the left part of the domain.</param>
        /// <param name="lowerRightBound">The lower limit of the range within the right part of the domain.</param>
        /// <param name="upperBound">The upper limit of the range.</param>
        /// <param name="numberOfPoints">The number of points you want to compute.</param>
        /// <param name="f">The function.</param>
        /// <returns></returns>
        public static ObservableCollection<IntersliceForceFunctionPoint> ComputeFunction
            (double leftBound, double rightBound, double lowerLeftBound, double lowerRightBound, double upperBound, int numberOfPoints, Func<double, double> f)
        {

            ObservableCollection<IntersliceForceFunctionPoint> resultPts = new ObservableCollection<IntersliceForceFunctionPoint>();
            double xCoord = leftBound;
            // Step between samples, so that sample number counter sits at leftBound +
            // counter·deltaX. For example, 0 to π with 150 points gives a step of π/149.
            double deltaX = (rightBound - leftBound) / (numberOfPoints - 1);
            //Compute points on the left half of the domain for the left range of the function
            int end_position = numberOfPoints/2;      //Get the middle of the list
            int counter = 0;
            double yVal;
            // For a rising domain this condition stays true, so the loop ends through the counter
            // check. Counters 0 to numberOfPoints/2 are tested against lowerLeftBound.
            while (xCoord >= leftBound)
            {
                if (counter > end_position)
                    break;

                yVal = f(xCoord);
                // Samples outside the range are dropped, not clamped, so the result can hold fewer
                // than numberOfPoints points.
                if (yVal >= lowerLeftBound && yVal <= upperBound)
                {
                    //If the yVal falls within the range of the function then we add a new point to the list
                    IntersliceForceFunctionPoint pt = new IntersliceForceFunctionPoint();
                    pt.XCoord = xCoord;
                    pt.Func_x = yVal;
                    resultPts.Add(pt);
                }
                counter++;
                // x is recomputed from leftBound and the counter instead of by adding deltaX each
                // time, so rounding does not build up across samples.
                xCoord = leftBound + counter * deltaX;
            }

            //Compute points on the right half of the domain for the right range of the function
            while (xCoord <= rightBound)
            {
                // This loop carries on from the counter where the first loop stopped. It tests the
                // remaining samples against lowerRightBound until x passes rightBound.
                yVal = f(xCoord);
                if (yVal >= lowerRightBound && yVal <= upperBound)
                {
                    //If the yVal falls within the range of the function then we add a new point to the list
                    IntersliceForceFunctionPoint pt = new IntersliceForceFunctionPoint();
                    pt.XCoord = xCoord;
                    pt.Func_x = yVal;
                    resultPts.Add(pt);
                }
                counter++;
                xCoord = leftBound + counter * deltaX;
            }

            // Worked example for the constant preset (0 to 1, range 0 to 1, two points). deltaX is
            // 1 and end_position is 1. The first loop keeps (0, 1) and (1, 1), then breaks at
            // counter 2 with x = 2, so the second loop never runs.
            return resultPts;
        }
        #endregion

        #region Lists

        /// <summary>List of Selected Points</summary>
        public ObservableCollection<IntersliceForceFunctionPoint> SelectedPoints
        {
            get
            {
                // Created empty on first read; the setter accepts null, and the next read then
                // makes a new empty list.
                if (_selectedPoints == null)
                    _selectedPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
                return _selectedPoints;
            }
            set { _selectedPoints = value; }
        }
        private ObservableCollection<IntersliceForceFunctionPoint> _selectedPoints;

        /// <summary>User Defined Points</summary>
        public ObservableCollection<IntersliceForceFunctionPoint> userDefinedPoints
        {
            get
            {
                // The first read fills five points, each (1, 1) from the point constructor.
                if (_userDefinedPoints == null)
                {
                    _userDefinedPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
                    for (int i = 0; i < 5; i++)
                        _userDefinedPoints.Add(new IntersliceForceFunctionPoint());
                }
                return _userDefinedPoints;
            }
            set { _userDefinedPoints = value; }
        }
        private ObservableCollection<IntersliceForceFunctionPoint> _userDefinedPoints;

        /// <summary>Constant function points</summary>
        private double constantFunction(double x)
        {
            // Returns 1 for every x, so each sample sits at the top of the 0 to 1 range.
            return 1;
        }

        /// <summary>Constant Points</summary>
        public ObservableCollection<IntersliceForceFunctionPoint> constantPoints
        {
            get
            {
                // Two samples of the constant function, giving (0, 1) and (1, 1).
                if (_constantPoints == null)
                    _constantPoints = ComputeFunction(0, 1, 0, 0, 1, 2, constantFunction);
                return _constantPoints;
            }
            set { _constantPoints = value; }
        }
        private ObservableCollection<IntersliceForceFunctionPoint> _constantPoints;

        /// <summary>Trapezoid points</summary>
        public ObservableCollection<IntersliceForceFunctionPoint> trapezoidPoints
        {
            get
            {
                if (_trapezoidPoints == null)
                {
                    // A fixed shape that rises from (0, 0) to 1 at x = 0.25, holds there until
                    // 0.75, and falls back to (1, 0).
                    _trapezoidPoints = new ObservableCollection<IntersliceForceFunctionPoint>();
                    //Add points
                    IntersliceForceFunctionPoint pt = new IntersliceForceFunctionPoint();
                    pt.XCoord = 0;
                    pt.Func_x = 0;
                    _trapezoidPoints.Add(pt);

                    pt = new IntersliceForceFunctionPoint();
                    pt.XCoord = 0.25;
                    pt.Func_x = 1;
                    _trapezoidPoints.Add(pt);

                    pt = new IntersliceForceFunctionPoint();
                    pt.XCoord = 0.75;
                    pt.Func_x = 1;
                    _trapezoidPoints.Add(pt);

                    pt = new IntersliceForceFunctionPoint();
                    pt.XCoord = 1.0;
                    pt.Func_x = 0;
                    _trapezoidPoints.Add(pt);
                }
                return _trapezoidPoints;
            }
            set { _trapezoidPoints = value; }
        }
        private ObservableCollection<IntersliceForceFunctionPoint> _trapezoidPoints;

        /// <summary>Half Sine Points</summary>
        public ObservableCollection<IntersliceForceFunctionPoint> halfSinPoints
        {
            get
            {
                // Samples sin over 0 to π, 150 times, and keeps each value that lies between 0 and
                // 1 on both halves, which is the whole arch.
                if (_halfSinPoints == null)
                    _halfSinPoints = ComputeFunction(0, Math.PI, 0, 0, 1, 150, Math.Sin);
                return _halfSinPoints;
            }
            set { _halfSinPoints = value; }
        }
        private ObservableCollection<IntersliceForceFunctionPoint> _halfSinPoints;

        /// <summary>Clipped Sine Points</summary>
        public ObservableCollection<IntersliceForceFunctionPoint> clippedSinPoints
        {
            get
            {
                // The lower limit is 0.5 on both halves, so only the middle of the arch survives.
                // With a step of π/149, sample 24 (sin ≈ 0.485) is dropped and sample 25 (sin ≈
                // 0.503) is kept. By symmetry, samples 25 to 124 remain, which is 100 points.
                if (_clippedSinPoints == null)
                    _clippedSinPoints = ComputeFunction(0, Math.PI, 0.5, 0.5, 1, 150, Math.Sin);
                return _clippedSinPoints;
            }
            set { _clippedSinPoints = value; }
        }
        private ObservableCollection<IntersliceForceFunctionPoint> _clippedSinPoints;

        #endregion

        #region Export

        /// <summary>
        /// The lists are read through their getters, so any list still null is written with its
        /// defaults. userDefinedPoints and SelectedPoints are not written here.
        /// </summary>
        public XObjectElement toXML(XObjectElement xIntersliceForceFunction, XDocumentWithMetadata xDoc)
        {
            //Add XML for point lists
            XObjectElement xConstPts = new XObjectElement("ConstantPoints", typeof(ObservableCollection<IntersliceForceFunctionPoint>));
            foreach (IntersliceForceFunctionPoint pt in constantPoints)
                xConstPts.Add(pt.toXML(new XObjectElement("One_constantPoint", pt.GetType()), xDoc));

            XObjectElement xHalfSinPts = new XObjectElement("HalfSinPoints", typeof(ObservableCollection<IntersliceForceFunctionPoint>));
            foreach (IntersliceForceFunctionPoint pt in halfSinPoints)
                xHalfSinPts.Add(pt.toXML(new XObjectElement("One_halfSinPoint", pt.GetType()), xDoc));

            XObjectElement xClippedSinPts = new XObjectElement("ClippedSinPoints", typeof(ObservableCollection<IntersliceForceFunctionPoint>));
            foreach (IntersliceForceFunctionPoint pt in clippedSinPoints)
                xClippedSinPts.Add(pt.toXML(new XObjectElement("One_clippedSinPoint", pt.GetType()), xDoc));

            XObjectElement xTrapezoidPts = new XObjectElement("TrapezoidPoints", typeof(ObservableCollection<IntersliceForceFunctionPoint>));
            foreach (IntersliceForceFunctionPoint pt in trapezoidPoints)
                xTrapezoidPts.Add(pt.toXML(new XObjectElement("One_trapezoidPoint", pt.GetType()), xDoc));

            // The four groups are added in this order, but fromXML looks each one up by name.
            xIntersliceForceFunction.Add(xConstPts);
            xIntersliceForceFunction.Add(xHalfSinPts);
            xIntersliceForceFunction.Add(xClippedSinPts);
            xIntersliceForceFunction.Add(xTrapezoidPts);

            return xIntersliceForceFunction;
        }
        #endregion

        #region Import
        /// <summary>
        /// Each list is cleared through its getter, so a list that is still null first has its
        /// defaults built and then emptied.
        /// </summary>
        public void fromXML(XObjectElement xIntersliceForceFunction, XDocumentWithMetadata xDoc)
        {
            //The loading of points is hardcoded for v0.6.18
            //In future versions this may not be the case
            constantPoints.Clear();
            XObjectElement xCPList = xIntersliceForceFunction.ObjectElement("ConstantPoints");
            // When the lookup gives back the parent element itself, the group counts as absent and
            // the list stays empty rather than getting its defaults back.
            if (!xCPList.Equals(xIntersliceForceFunction))
            {
                foreach (XObjectElement xPt in xCPList.ObjectElements())
                {
                    IntersliceForceFunctionPoint pt = new IntersliceForceFunctionPoint();
                    // Each point starts at (1, 1), and those values go to Item as fallbacks for
                    // its two coordinates.
                    pt.fromXML(xPt, xDoc);
                    constantPoints.Add(pt);
                }
            }

            halfSinPoints.Clear();
            XObjectElement xHalfSinCPList = xIntersliceForceFunction.ObjectElement("HalfSinPoints");
            if (!xHalfSinCPList.Equals(xIntersliceForceFunction))
            {
                foreach (XObjectElement xPt in xHalfSinCPList.ObjectElements())
                {
                    IntersliceForceFunctionPoint pt = new IntersliceForceFunctionPoint();
                    pt.fromXML(xPt, xDoc);
                    halfSinPoints.Add(pt);
                }
            }

            clippedSinPoints.Clear();
            XObjectElement xClippedSinCPList = xIntersliceForceFunction.ObjectElement("ClippedSinPoints");
            if (!xClippedSinCPList.Equals(xIntersliceForceFunction))
            {
                foreach (XObjectElement xPt in xClippedSinCPList.ObjectElements())
                {
                    IntersliceForceFunctionPoint pt = new IntersliceForceFunctionPoint();
                    pt.fromXML(xPt, xDoc);
                    clippedSinPoints.Add(pt);
                }
            }

            trapezoidPoints.Clear();
            XObjectElement xTrapezoidCPList = xIntersliceForceFunction.ObjectElement("TrapezoidPoints");
            if (!xTrapezoidCPList.Equals(xIntersliceForceFunction))
            {
                foreach (XObjectElement xPt in xTrapezoidCPList.ObjectElements())
                {
                    IntersliceForceFunctionPoint pt = new IntersliceForceFunctionPoint();
                    pt.fromXML(xPt, xDoc);
                    trapezoidPoints.Add(pt);
                }
            }
        }
        #endregion
    }

    public class IntersliceForceFunctionPoint
    {
        [DisplayName("X Coordinate")]
        public double XCoord { get; set; }

        [DisplayName("Function f(x)")]
        public double Func_x { get; set; }

        public IntersliceForceFunctionPoint()
        {
            // A new point starts at (1, 1), the same values that the five default user-defined
            // points hold.
            restoreDefault();
        }

        public IntersliceForceFunctionPoint clone()
        {
            // A new point with the same two values; Copy relies on this so that copies share no
            // point objects.
            return new IntersliceForceFunctionPoint{ XCoord = XCoord, Func_x = Func_x};
        }

        public void restoreDefault()
        {
            XCoord = 1.0;
            Func_x = 1.0;
        }

        public void fromXML(XObjectElement xoe, XDocumentWithMetadata xDoc)
        {
            // The current values are given to Item as fallbacks and read under the same names that
            // toXML writes.
            this.XCoord = xoe.Item("XCoord", XCoord);
            this.Func_x = xoe.Item("Func_x", Func_x);
        }

        public XObjectElement toXML(XObjectElement xoe, XDocumentWithMetadata xDoc)
        {
            // Each value goes in its own child element typed double, named as fromXML expects.
            xoe.Add(new XObjectElement("XCoord", typeof(double), XCoord));
            xoe.Add(new XObjectElement("Func_x", typeof(double), Func_x));
            return xoe;
        }

        //Unit conversion
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // Both coordinates are dimensionless, so a unit change leaves them as they are.
        }
    }
}
