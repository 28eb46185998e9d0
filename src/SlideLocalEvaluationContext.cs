/*
 * An evaluation context for charts with two dimensions: index 0 is the stage with its SRF value,
 * and index 1 is the result data type with its material. Each nested dimension builds its label
 * from the project units and compares by its two fields. The constructor starts both dimensions at
 * placeholders, and their Stage, SRF, ResultsMaterial and DataType setters are public.
 */
using System;
using System.Collections.Generic;
using RFC;

namespace Slide3
{
    public class SlideLocalEvaluationContext : IGraphableEvaluationContext
    {

        public class StageAndSRFDimension : IGraphableEvaluationContextDimension, IEquatable<IGraphableEvaluationContextDimension>
        {
            public StageAndSRFDimension(SlideProject proj, Stage stage, SRFValue srf)
            {
                SlideProj = proj;
                Stage = stage;
                SRF = srf;
            }

            public SlideProject SlideProj { get; private set; }
            public Stage Stage { get; set; }
            public SRFValue SRF { get; set; }

            /// <summary>
            /// Empty until both Stage and SRF are set. The stage's full name uses the project units
            /// and time setting. " SRF " plus the value is appended unless SRF is SRFValue.SRFNONE,
            /// so SRF 1.5 gives the stage name followed by " SRF 1.5".
            /// </summary>
            public string Label
            {
                get
                {
                    string label = "";
                    if (Stage != null && SRF != null)
                    {
                        label = Stage.GetFullName(SlideProj.Units, SlideProj.isTimeOn());

                        if (SRF != SRFValue.SRFNONE)
                        {
                            label = label + " SRF " + SRF.SRF.ToString();
                        }
                    }
                    return label;
                }
            }

            /// <summary>
            /// Equal only to another StageAndSRFDimension whose Stage and SRF compare equal under
            /// ==. Any other dimension type is unequal.
            /// </summary>
            public bool Equals(IGraphableEvaluationContextDimension other)
            {
                bool isEqual = false;

                var other1 = other as SlideLocalEvaluationContext.StageAndSRFDimension;
                if (other1 != null)
                {
                    isEqual = (this.Stage == other1.Stage
                    && this.SRF == other1.SRF);
                }
                return isEqual;
            }

            /// <summary>
            /// Requires the exact same runtime type, so a subclass instance never equals a base
            /// instance through this overload.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                    return false;

                StageAndSRFDimension other = (StageAndSRFDimension)obj;
                return Equals(other);
            }
            /// <summary>
            /// Null operands go through object.Equals, so null == null is true and one null gives
            /// false. Otherwise the typed Equals decides.
            /// </summary>
            public static bool operator ==(StageAndSRFDimension v1, IGraphableEvaluationContextDimension v2)
            {
                if (((object)v1) == null || ((object)v2) == null)
                    return object.Equals(v1, v2);

                return v1.Equals(v2);
            }
            public static bool operator !=(StageAndSRFDimension v1, IGraphableEvaluationContextDimension v2)
            {
                if (((object)v1) == null || ((object)v2) == null)
                    return !object.Equals(v1, v2);

                return !(v1.Equals(v2));
            }
            /// <summary>
            /// Uses the same two fields as Equals, so equal dimensions hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return 17 * Stage.GetHashCode() + 23 * SRF.GetHashCode();
            }
        }

        public class DataTypeDimension : IGraphableEvaluationContextDimension, IEquatable<IGraphableEvaluationContextDimension>
        {

            /// <summary>
            /// The project is held through an as cast, and Label and getUnits read its Units.
            /// </summary>
            public DataTypeDimension(Project proj, Results.Material resultsMaterial, ulong dataType)
            {
                SlideProj = proj as SlideProject;
                DataType = dataType;
                ResultsMaterial = resultsMaterial;
            }

            public SlideProject SlideProj { get; private set; }
            public Results.Material ResultsMaterial { get; set; }
            public UInt64 DataType { get; set; }

            /// <summary>
            /// Goes through chartingDataTypeToName with units included, so axis codes above 10000
            /// get names here as well.
            /// </summary>
            public string Label
            {
                get
                {
                    return SlideCharting.chartingDataTypeToName(this, SlideProj.Units, true);
                }
            }

            /// <summary>
            /// Calls Results.DataTypeUnits directly, without the axis-code handling in
            /// SlideCharting.
            /// </summary>
            public string getUnits(bool includeBrackets = false, Units.LabelLength labelLength = Units.LabelLength.UL_SYMBOL)
            {
                return Results.DataTypeUnits(ResultsMaterial, DataType, SlideProj.Units, includeBrackets, labelLength);
            }

            /// <summary>
            /// Equal only to another DataTypeDimension with the same material and code.
            /// </summary>
            public bool Equals(IGraphableEvaluationContextDimension other)
            {
                bool isEqual = false;

                var other1 = other as SlideLocalEvaluationContext.DataTypeDimension;
                if (other1 != null)
                {
                    isEqual = (this.ResultsMaterial == other1.ResultsMaterial
                    && this.DataType == other1.DataType);
                }
                return isEqual;
            }

            public override bool Equals(object obj)
            {
                if (obj == null || GetType() != obj.GetType())
                    return false;

                DataTypeDimension other = (DataTypeDimension)obj;
                return Equals(other);
            }
            public static bool operator ==(DataTypeDimension v1, IGraphableEvaluationContextDimension v2)
            {
                if (((object)v1) == null || ((object)v2) == null)
                    return object.Equals(v1, v2);

                return v1.Equals(v2);
            }
            public static bool operator !=(DataTypeDimension v1, IGraphableEvaluationContextDimension v2)
            {
                if (((object)v1) == null || ((object)v2) == null)
                    return !object.Equals(v1, v2);

                return !(v1.Equals(v2));
            }
            public override int GetHashCode()
            {
                return 17 * ResultsMaterial.GetHashCode() + 23 * DataType.GetHashCode();
            }
        }

        /// <summary>
        /// Placeholders: no stage or SRF, material NUM_MATERIALS and code UInt64.MaxValue. That
        /// code is above 10000 and matches no axis case, so DataType.Label is "". StageAndSRF.Label
        /// is also "", giving a context Label of " - " until real values are set.
        /// </summary>
        public SlideLocalEvaluationContext(SlideProject proj)
        {
            SlideProj = proj;
            StageAndSRF = new StageAndSRFDimension(proj, null, null);
            DataType = new DataTypeDimension(proj, Results.Material.NUM_MATERIALS, UInt64.MaxValue);
        }

        public StageAndSRFDimension StageAndSRF { get; private set; }
        public DataTypeDimension DataType { get; private set; }
        public SlideProject SlideProj { get; private set; }

        /// <summary>
        /// Builds a new list on each read, in the order getDimension indexes.
        /// </summary>
        public IEnumerable<IGraphableEvaluationContextDimension> Dimensions
        {
            get
            {
                List<IGraphableEvaluationContextDimension> dimensions = new List<IGraphableEvaluationContextDimension>(NumDimensions);
                dimensions.Add(StageAndSRF);
                dimensions.Add(DataType);

                return dimensions;
            }
        }

        public int NumDimensions { get { return 2; } }

        /// <summary>
        /// Any index other than 0 or 1 returns null.
        /// </summary>
        public IGraphableEvaluationContextDimension getDimension(int dimensionIndex)
        {
            IGraphableEvaluationContextDimension dimension = null;

            switch (dimensionIndex)
            {
                case 0:
                    dimension = StageAndSRF;
                    break;
                case 1:
                    dimension = DataType;
                    break;
                default:
                    break;
            }
            return dimension;
        }

        /// <summary>
        /// The data type label comes first, then the stage label.
        /// </summary>
        public string Label
        {
            get { return this.DataType.Label + " - " + StageAndSRF.Label; }
        }

        public string ChartTitle
        {
            get { return string.Empty; }
        }
    }

}
