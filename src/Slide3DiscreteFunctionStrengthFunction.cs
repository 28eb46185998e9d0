/*
 * Discrete strength function that reports which data columns its points may hold. The columns
 * depend on whether the function is 3D or lies on a 2D plane, and on its type. The constructors
 * forward to the base, and clone returns this subclass so the column rules stay with the copy.
 */
using RFC;
using System.Collections.Generic;

namespace Slide3
{
    public class Slide3DiscreteFunctionStrengthFunction : DiscreteFunctionStrengthFunction
    {
        public Slide3DiscreteFunctionStrengthFunction()
        {

        }

        public Slide3DiscreteFunctionStrengthFunction(string uuid) : base(uuid)
        {

        }

        public Slide3DiscreteFunctionStrengthFunction(DiscreteFunctionStrengthFunction func) : base(func)
        {
        }

        /// <summary>
        /// Runs the parameterless constructor first, then copies from other through the base
        /// copyProperties.
        /// </summary>
        public Slide3DiscreteFunctionStrengthFunction(Slide3DiscreteFunctionStrengthFunction other) : this()
        {
            copyProperties(other);
        }

        public void copyProperties(Slide3DiscreteFunctionStrengthFunction other)
        {
            base.copyProperties(other);
        }

        public override List<string> AllowedEntries
        {
            get
            {
                // A new list is built on every read.
                List<string> entries = new List<string>();
                // A 3D function takes both X and Y. A 2D function on the XZ plane takes only X,
                // and on any other plane only Y. Z follows in every case.
                if (Is3D)
                {
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "X");
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "Y");
                }
                else if (Plane2D_type == RFCInterpolation.Plane2DType.XZplane)
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "X");
                else
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "Y");


                entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "Z");
                // The type then adds its value columns; a type other than these three adds none.
                // For example, a 2D function off the XZ plane of type UCS gives Y, Z, Cu.
                if (DiscreteFunctionType == DiscreteFunctionStrengthFunction.eDiscreteFunctionType.COHESION_PHI)
                {
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "C");
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "Phi");
                }
                else if (DiscreteFunctionType == DiscreteFunctionStrengthFunction.eDiscreteFunctionType.UCS)
                {
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "Cu");
                }
                else if (DiscreteFunctionType == DiscreteFunctionStrengthFunction.eDiscreteFunctionType.HOEK_BROWN)
                {
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "Gsi");
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "Mi");
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "D");
                    entries.AddDisplayNameToList(typeof(DiscreteFunctionPoints), "UCS");
                }

                return entries;
            }
        }

        public override FunctionData clone()
        {
            // Goes through the copy constructor, so the clone is also a
            // Slide3DiscreteFunctionStrengthFunction.
            return new Slide3DiscreteFunctionStrengthFunction(this);
        }
    }
}
