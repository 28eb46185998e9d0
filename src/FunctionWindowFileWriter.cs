/*
 * Writes a collection of function points to a text file: a header line with the function type's
 * description, an optional function name line, a blank line, then one numbered, tab-separated line
 * per item. The caller builds the writer with a file path, the items and a FunctionType, then
 * calls SaveFunctionPointsFile. That method opens the stream held in the fw field, which both
 * private helpers write to, so they may only run inside it, header first. The function type
 * decides how every item is cast and which of its values are printed.
 */
using Alphaleonis.Win32.Filesystem;
using System;
using System.Collections.Generic;
using System.Windows;

namespace Slide3
{
    public class FunctionWindowFileWriter
    {
        private String fileName;
        /// <summary>
        /// Only valid inside SaveFunctionPointsFile's using block; it is disposed when that block
        /// ends.
        /// </summary>
        private System.IO.StreamWriter fw;
        private string functionName;
        private System.Collections.IEnumerable itemsSource;
        private FunctionType functionType;

        public FunctionWindowFileWriter(string file_name, string function_name, System.Collections.IEnumerable items_source, FunctionType function_type)
        {
            this.fileName = file_name;
            this.functionName = function_name;
            this.itemsSource = items_source;
            this.functionType = function_type;
        }

        /// <summary>
        /// functionName stays null here, so write_header skips the function name line.
        /// </summary>
        public FunctionWindowFileWriter(string file_name, System.Collections.IEnumerable items_source, FunctionType function_type)
        {
            this.fileName = file_name;
            this.itemsSource = items_source;
            this.functionType = function_type;
        }

        public void SaveFunctionPointsFile()
        {
            // Returning before File.Create means a null source leaves any existing file untouched.
            if(itemsSource == null)
            {
                return;
            }

            // File.Create creates the file or truncates an existing one, and the using block
            // disposes the stream even if a write throws.
            using (fw = new System.IO.StreamWriter(Alphaleonis.Win32.Filesystem.File.Create(fileName))) {
                write_header();
                write_data_points();

                fw.Close();
            }
        }

        private void write_header()
        {
            fw.WriteLine("SLIDE3 - " + RFC.EnumViewConverter.GetEnumDescription(functionType));

            // Both null and empty names skip this line.
            if(!String.IsNullOrEmpty(this.functionName))
            {
                fw.WriteLine("Function Name: " + this.functionName);
            }

            fw.WriteLine();
        }

        private void write_data_points()
        {
            // Incremented before each write, so the first item is numbered 1, the second 2.
            int count = 0;
            foreach (object item in itemsSource)
            {
                ++count;
                // Every item is cast with as to the one class matching functionType, so an item of
                // another class becomes null and reading its properties throws
                // NullReferenceException.
                if(functionType == FunctionType.C_PHI)
                {
                    CPhiPoints curPointSet = item as CPhiPoints;

                    // Write out the c, phi, and normal as individual lines
                    fw.WriteLine(count.ToString() + "\t normal: " + curPointSet.Normal.ToString() + "\t phi: " + curPointSet.Phi.ToString() + "\t cohesion: " + curPointSet.Cohesion.ToString());
                }
                else if (functionType == FunctionType.DISCRETE)
                {
                    RFC.DiscreteFunctionPoints curPoint = item as RFC.DiscreteFunctionPoints;

                    fw.WriteLine(count.ToString() + "\t x: " + curPoint.X.ToString() +
                            "\t y: " + curPoint.Y.ToString() +
                            "\t z: " + curPoint.Z.ToString() +
                            "\t c: " + curPoint.C.ToString() +
                            "\t cu: " + curPoint.Cu.ToString() +
                            "\t phi: " + curPoint.Phi.ToString() +
                            "\t gsi: " + curPoint.Gsi.ToString() +
                            "\t mi: " + curPoint.Mi.ToString() +
                            "\t d: " + curPoint.D.ToString() +
                            "\t ucs: " + curPoint.UCS.ToString());
                }
                else if (functionType == FunctionType.SHEAR_NORMAL)
                {
                    ShearNormalPoints curPointSet = item as ShearNormalPoints;

                    // Write out the normal and shear as individual lines
                    fw.WriteLine(count.ToString() + "\t normal: " + curPointSet.Normal.ToString() + "\t shear: " + curPointSet.Shear.ToString());
                }
                else if (functionType == FunctionType.INTERSLICE)
                {
                    IntersliceForceFunctionPoint curPoint = item as IntersliceForceFunctionPoint;

                    // String concatenation calls ToString on each value, matching the explicit
                    // calls in the other branches.
                    fw.WriteLine(count + "\t x: " + curPoint.XCoord + "\t f(x): " + curPoint.Func_x);
                }
                else if (functionType == FunctionType.USER_DEF_SUPPORT)
                {
                    RFC.UserDefSupportPoints curPoint = item as RFC.UserDefSupportPoints;

                    fw.WriteLine(count.ToString() + "\t distance: " + curPoint.Distance.ToString() + "\t capacity: " + curPoint.Capacity.ToString());
                }
            }
        }
    }
}
