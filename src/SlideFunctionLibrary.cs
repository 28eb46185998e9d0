/*
 * Keeps a project's strength and support function definitions in five observable collections plus
 * one block model function, and moves them between memory, XML and unit systems. The constructor
 * seeds each strength collection with one default function and leaves the support collection
 * empty. restoreDefaults nulls every field, and each property getter then rebuilds its value
 * lazily on the next read. Lookup by UUID reads the fields, so it never triggers that rebuilding,
 * while copying, serialization and unit conversion go through the properties and do. The element
 * names written by toXML are the ones fromXML looks for, so both must change together.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using RFC;
using System.Linq;

namespace Slide3
{
    public class SlideFunctionLibrary : FunctionLibrary
    {
        // -- class members  --
        SlideProject _proj;

        /// <summary>
        /// Each collection field starts as an empty instance here, the constructor then clears and
        /// refills it, and restoreDefaults can set it to null, so code in this class must either
        /// check for null or read through the property.
        /// </summary>
        private ObservableCollection<ShearNormalStrengthFunction> _shearNormalFunctions = new ObservableCollection<ShearNormalStrengthFunction>();
        private ObservableCollection<CPhiStrengthFunction> _cPhiFunctions = new ObservableCollection<CPhiStrengthFunction>();
        private ObservableCollection<DiscreteFunctionStrengthFunction> _discreteFunctions = new ObservableCollection<DiscreteFunctionStrengthFunction>();
        private ObservableCollection<GeneralizedAnisotropicStrengthFunction> _generalizedAnisotropicFunctions = new ObservableCollection<GeneralizedAnisotropicStrengthFunction>();
        private ObservableCollection<UserDefinedSupport> _userDefinedSupportFunctions = new ObservableCollection<UserDefinedSupport>();
        /// <summary>
        /// The block model function is a single object rather than a collection;
        /// get_index_of_function reports it at index 0 when its UUID matches.
        /// </summary>
        private BlockModelStrengthFunction _blockModelFunction = new BlockModelStrengthFunction();


        // -- constructors and destructors --
        /// <summary>
        /// Constructor.
        /// </summary>
        public SlideFunctionLibrary(SlideProject proj)
        {
            // The project is stored so that generalized anisotropic functions created later, by
            // the getter or by fromXML, receive it.
            _proj = proj;
            // Clearing before adding leaves each of the four strength collections with exactly one
            // default function after construction.
            _shearNormalFunctions.Clear();
            _shearNormalFunctions.Add(new ShearNormalStrengthFunction());
            _cPhiFunctions.Clear();
            _cPhiFunctions.Add(new CPhiStrengthFunction());
            _discreteFunctions.Clear();
            // The discrete collection is typed on the base class but is seeded with the Slide3
            // subclass, as the getter and fromXML also do.
            _discreteFunctions.Add(new Slide3DiscreteFunctionStrengthFunction());
            _generalizedAnisotropicFunctions.Clear();
            _generalizedAnisotropicFunctions.Add(new GeneralizedAnisotropicStrengthFunction(proj));
            _blockModelFunction = new BlockModelStrengthFunction();
            // User defined supports start empty here, unlike the four strength collections.
            _userDefinedSupportFunctions.Clear();
        }
        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">The object to be copied.</param>
        public SlideFunctionLibrary(SlideFunctionLibrary other)
        {
            // Takes the project from the other library, then copies the functions through copyFrom.
            _proj = other._proj;
            copyFrom(other);
        }


        // -- class commands --

        /// <summary>
        /// Set all functions to null.
        /// </summary>
        public void restoreDefaults()
        {
            // Nulling instead of clearing lets each property getter rebuild its value on the next
            // read; no change notification is raised here. After that rebuild the user defined
            // support collection holds one default item, whereas the constructor leaves it empty.
            _shearNormalFunctions = null; _cPhiFunctions = null; _discreteFunctions = null;
            _generalizedAnisotropicFunctions = null; _userDefinedSupportFunctions = null;
            _blockModelFunction = null;
        }

        public bool DoesFunctionExist (string function_id)
        {
            // Blank or whitespace ids return false without searching; any other id exists when
            // some collection or the block model function holds it.
            return !string.IsNullOrWhiteSpace(function_id) && get_index_of_function(function_id, true) != -1;
        }

        /// <summary>
        /// Searches in a fixed order (shear normal, c phi, discrete, generalized anisotropic, user
        /// defined support, then block model) and returns the position inside the first collection
        /// holding the id, or -1. The index does not say which collection matched: 0 can mean the
        /// first shear normal function or the block model function. UUIDs are compared with string
        /// equality, so case matters and a null id matches only a null UUID.
        /// </summary>
        public int get_index_of_function(string function_id, bool suppress_assert = false)
        {
            // Reads the fields directly, not the properties, so after restoreDefaults a nulled
            // collection is skipped rather than rebuilt.
            for (int i = 0; _shearNormalFunctions != null && i < _shearNormalFunctions.Count; i++)
            {
                if (_shearNormalFunctions[i].UUID == function_id)
                {
                    return i;
                }
            }
            for (int i = 0; _cPhiFunctions != null && i < _cPhiFunctions.Count; i++)
            {
                if (_cPhiFunctions[i].UUID == function_id)
                {
                    return i;
                }
            }
            for (int i = 0; _discreteFunctions != null && i < _discreteFunctions.Count; i++)
            {
                if (_discreteFunctions[i].UUID == function_id)
                {
                    return i;
                }
            }
            for (int i = 0; _generalizedAnisotropicFunctions != null && i < _generalizedAnisotropicFunctions.Count; i++)
            {
                if (_generalizedAnisotropicFunctions[i].UUID == function_id)
                {
                    return i;
                }
            }
            for (int i = 0; _userDefinedSupportFunctions != null && i < _userDefinedSupportFunctions.Count; i++)
            {
                if (_userDefinedSupportFunctions[i].UUID == function_id)
                {
                    return i;
                }
            }
            // Being a single object, the block model function always reports index 0 when it
            // matches.
            if (_blockModelFunction != null && _blockModelFunction.UUID == function_id)
            {
                return 0;
            }
            return -1;
        }

        /// <summary>
        /// Copy member data from the other object.
        /// </summary>
        /// <param name="other">The object to be copied.</param>
        public virtual void copyFrom(SlideFunctionLibrary other)
        {
            // Each collection is replaced by a new instance filled with the other library's items
            // as they are, with no per-item copy call. Because only the collections are new,
            // adding or removing an item in one library does not change the other. Fields are
            // assigned directly, so no change notifications are raised. Reading through other's
            // properties rebuilds any collection that other had nulled, so that collection arrives
            // here holding one default item.
            _shearNormalFunctions = new ObservableCollection<ShearNormalStrengthFunction>();
            foreach (var item in other.ShearNormalFunctions)
            {
                _shearNormalFunctions.Add(item);
            }

            _cPhiFunctions = new ObservableCollection<CPhiStrengthFunction>();
            foreach (var item in other.CPhiFunctions)
            {
                _cPhiFunctions.Add(item);
            }

            _discreteFunctions = new ObservableCollection<DiscreteFunctionStrengthFunction>();
            foreach (var item in other.DiscreteFunctions)
            {
                _discreteFunctions.Add(item);
            }

            _generalizedAnisotropicFunctions = new ObservableCollection<GeneralizedAnisotropicStrengthFunction>();
            foreach (var item in other.GeneralizedAnisotropicFunctions)
            {
                _generalizedAnisotropicFunctions.Add(item);
            }

            _userDefinedSupportFunctions = new ObservableCollection<UserDefinedSupport>();
            foreach (var item in other.UserDefinedSupportFunctions)
            {
                _userDefinedSupportFunctions.Add(item);
            }

            // Read through the property, so a null block model function in the other library is
            // first created there and then shared by both.
            _blockModelFunction = other.BlockModelFunction;
        }

        /// <summary>
        /// Initialize this instance from XML file.
        /// </summary>
        /// <param name="xFunctionLibrary">XML file that represents this instance.</param>
        public override void fromXML(XObjectElement xFunctionLibrary, XDocumentWithMetadata xDoc)
        {
            // A null element leaves the library unchanged.
            if (xFunctionLibrary == null)
            {
                return;
            }
            // shear normal functions
            xFunctionLibrary.Item("ShearNormalFunctionsCount", 0);

            // A group is loaded only when its child element is found and differs from the library
            // element itself. Otherwise the current collection, for example the constructor's
            // default, is kept. Loading replaces the whole collection through the property, which
            // raises a change notification when the reference differs.
            XObjectElement xShearNormalFunctions = xFunctionLibrary.ObjectElement("ShearNormalFunctions");
            if (xShearNormalFunctions != null && !xShearNormalFunctions.Equals(xFunctionLibrary))
            {
                ShearNormalFunctions = new ObservableCollection<ShearNormalStrengthFunction>();
                // One new function per child element, in document order; each function reads its
                // own data from its element.
                foreach (XObjectElement xShearNormalFunc in xShearNormalFunctions.ObjectElements())
                {
                    ShearNormalStrengthFunction anObj = new ShearNormalStrengthFunction();
                    anObj.fromXML(xShearNormalFunc, xDoc);
                    ShearNormalFunctions.Add(anObj);
                }
            }

            // c phi functions
            xFunctionLibrary.Item("CPhiFunctionsCount", 0);
            XObjectElement xCPhiFunctions = xFunctionLibrary.ObjectElement("CPhiFunctions");
            if (xCPhiFunctions != null && !xCPhiFunctions.Equals(xFunctionLibrary))
            {
                CPhiFunctions = new ObservableCollection<CPhiStrengthFunction>();
                foreach (XObjectElement xCPhiFunc in xCPhiFunctions.ObjectElements())
                {
                    CPhiStrengthFunction anObj = new CPhiStrengthFunction();
                    anObj.fromXML(xCPhiFunc, xDoc);
                    CPhiFunctions.Add(anObj);
                }
            }

            // discrete functions
            xFunctionLibrary.Item("DiscreteFunctionsCount", 0);
            XObjectElement xDiscreteFunctions = xFunctionLibrary.ObjectElement("DiscreteFunctions");
            if (xDiscreteFunctions != null && !xDiscreteFunctions.Equals(xFunctionLibrary))
            {
                DiscreteFunctions = new ObservableCollection<DiscreteFunctionStrengthFunction>();
                foreach (XObjectElement xDiscFunc in xDiscreteFunctions.ObjectElements())
                {
                    // Discrete entries are always built as the Slide3 subclass, even though the
                    // collection holds the base type.
                    Slide3DiscreteFunctionStrengthFunction anObj = new Slide3DiscreteFunctionStrengthFunction();
                    anObj.fromXML(xDiscFunc, xDoc);
                    DiscreteFunctions.Add(anObj);
                }
            }

            xFunctionLibrary.Item("GeneralizedAnisotropicFunctionsCount", 0);
            XObjectElement xGenAniFunctions = xFunctionLibrary.ObjectElement("GeneralizedAnisotropicFunctions");
            if (xGenAniFunctions != null && !xGenAniFunctions.Equals(xFunctionLibrary))
            {
                GeneralizedAnisotropicFunctions = new ObservableCollection<GeneralizedAnisotropicStrengthFunction>();
                foreach (XObjectElement xGenAniFunc in xGenAniFunctions.ObjectElements())
                {
                    // These functions take the project, so _proj must be set before fromXML runs.
                    GeneralizedAnisotropicStrengthFunction anObj = new GeneralizedAnisotropicStrengthFunction(_proj);
                    anObj.fromXML(xGenAniFunc, xDoc);
                    GeneralizedAnisotropicFunctions.Add(anObj);
                }
            }

            xFunctionLibrary.Item("UserDefinedSupportCount", 0);
            // Supports use the element name "UserDefinedSupports" rather than the property name,
            // matching what toXML writes.
            XObjectElement xUserDefSupportFuncs = xFunctionLibrary.ObjectElement("UserDefinedSupports");
            if (xUserDefSupportFuncs != null && !xUserDefSupportFuncs.Equals(xFunctionLibrary))
            {
                UserDefinedSupportFunctions = new ObservableCollection<UserDefinedSupport>();
                foreach (XObjectElement xUserDefSupportFunc in xUserDefSupportFuncs.ObjectElements())
                {
                    UserDefinedSupport anObj = new UserDefinedSupport();
                    anObj.fromXML(xUserDefSupportFunc, xDoc);
                    UserDefinedSupportFunctions.Add(anObj);
                }
            }
        }

        /// <summary>
        /// Write this object to an XML directory.
        /// </summary>
        /// <param name="xFunctionLibrary">the xml reference to my function library</param>
        /// <returns>The converted object.</returns>
        public override XObjectElement toXML(XObjectElement xFunctionLibrary, XDocumentWithMetadata xDoc)
        {
            // shear normal functions
            xFunctionLibrary.Add(new XObjectElement("ShearNormalFunctionsCount", typeof(System.Int32), ShearNormalFunctions.Count));

            // Each group gets a count element followed by a container element holding one
            // "one_function" child per item. Each child is tagged with its item's runtime type.
            XObjectElement xShearNormalFunctions = new XObjectElement("ShearNormalFunctions", typeof(System.Collections.Generic.List<ShearNormalPoints>));
            foreach (var shearNormalFunction in ShearNormalFunctions)
            {
                // Reading through the property means a nulled collection is written as one default
                // function rather than left out. For example, after restoreDefaults all five
                // counts are written as 1, while a freshly constructed library writes 1, 1, 1, 1
                // and 0.
                xShearNormalFunctions.Add(shearNormalFunction.toXML(new XObjectElement("one_function", shearNormalFunction.GetType()), xDoc));
            }
            xFunctionLibrary.Add(xShearNormalFunctions);

            // c phi functions
            xFunctionLibrary.Add(new XObjectElement("CPhiFunctionsCount", typeof(System.Int32), CPhiFunctions.Count));
            XObjectElement xCPhiFunctions = new XObjectElement("CPhiFunctions", typeof(System.Collections.Generic.List<CPhiPoints>));
            foreach (var cphiFunction in CPhiFunctions)
            {
                xCPhiFunctions.Add(cphiFunction.toXML(new XObjectElement("one_function", cphiFunction.GetType()), xDoc));
            }
            xFunctionLibrary.Add(xCPhiFunctions);

            // discrete functions
            xFunctionLibrary.Add(new XObjectElement("DiscreteFunctionsCount", typeof(System.Int32), DiscreteFunctions.Count));
            // Discrete entries record their runtime type, which is the Slide3 subclass when this
            // class created them.
            XObjectElement xDiscreteFunctions = new XObjectElement("DiscreteFunctions", typeof(System.Collections.Generic.List<DiscreteFunctionPoints>));
            foreach (var disFunc in DiscreteFunctions)
            {
                xDiscreteFunctions.Add(disFunc.toXML(new XObjectElement("one_function", disFunc.GetType()), xDoc));
            }
            xFunctionLibrary.Add(xDiscreteFunctions);
            xFunctionLibrary.Add(new XObjectElement("GeneralizedAnisotropicFunctionsCount", typeof(System.Int32), GeneralizedAnisotropicFunctions.Count));
            XObjectElement xGenAniFunctions = new XObjectElement("GeneralizedAnisotropicFunctions", typeof(System.Collections.Generic.List<GeneralizedAnisotropicPoint>));
            foreach (var genAniFunc in GeneralizedAnisotropicFunctions)
            {
                xGenAniFunctions.Add(genAniFunc.toXML(new XObjectElement("one_function", genAniFunc.GetType()), xDoc));
            }
            xFunctionLibrary.Add(xGenAniFunctions);
            xFunctionLibrary.Add(new XObjectElement("UserDefinedSupportCount", typeof(System.Int32), UserDefinedSupportFunctions.Count));
            // The names written here, "UserDefinedSupportCount" and "UserDefinedSupports", are the
            // ones fromXML looks up.
            XObjectElement xUserDefinedSupportFunctions = new XObjectElement("UserDefinedSupports", typeof(System.Collections.Generic.List<UserDefSupportPoints>));
            foreach (var userDefSupport in UserDefinedSupportFunctions)
            {
                xUserDefinedSupportFunctions.Add(userDefSupport.toXML(new XObjectElement("one_function", userDefSupport.GetType()), xDoc));
            }
            xFunctionLibrary.Add(xUserDefinedSupportFunctions);
            // Returns the same element that was passed in, now with ten added children: a count
            // and a container for each of the five groups. The block model function is neither
            // written here nor read by fromXML.
            return xFunctionLibrary;
        }

        /// <summary>
        /// Convert the unit of this object.
        /// </summary>
        /// <param name="oldUnit">the unit of the process</param>
        /// <param name="newUnit">the unit to convert to</param>
        public void ConvertToUnit(Units oldUnit, Units newUnit)
        {
            // Calls ConvertToUnit on every function in the five collections. The getters first
            // rebuild any nulled collection, so the resulting defaults get converted too. The
            // block model function is not converted here.
            foreach (ShearNormalStrengthFunction func in ShearNormalFunctions)
            {
                func.ConvertToUnit(oldUnit, newUnit);
            }
            foreach (CPhiStrengthFunction func in CPhiFunctions)
            {
                func.ConvertToUnit(oldUnit, newUnit);
            }
            foreach (DiscreteFunctionStrengthFunction func in DiscreteFunctions)
            {
                func.ConvertToUnit(oldUnit, newUnit);
            }
            foreach (GeneralizedAnisotropicStrengthFunction func in GeneralizedAnisotropicFunctions)
            {
                func.ConvertToUnit(oldUnit, newUnit);
            }
            foreach (UserDefinedSupport func in UserDefinedSupportFunctions)
            {
                func.ConvertToUnit(oldUnit, newUnit);
            }
        }

        // -- class accessors --

        /// <summary>
        /// Get/set the collection of shear normal strength functions.
        /// </summary>
        public ObservableCollection<ShearNormalStrengthFunction> ShearNormalFunctions
        {
            get
            {
                // A null field, left by restoreDefaults or by assigning null, is replaced with a
                // new collection holding one default function, so reading never returns null.
                if (_shearNormalFunctions == null)
                {
                    _shearNormalFunctions = new ObservableCollection<ShearNormalStrengthFunction>();
                    _shearNormalFunctions.Add(new ShearNormalStrengthFunction());
                }
                return _shearNormalFunctions;
            }
            set
            {
                // References are compared, so assigning the same collection raises nothing; item
                // changes inside a collection surface only through its own CollectionChanged
                // event.
                if (_shearNormalFunctions != value)
                {
                    _shearNormalFunctions = value;
                    RaisePropertyChanged("ShearNormalFunctions");
                }
            }
        }

        /// <summary>
        /// Get/set the collection of c phi strength functions.
        /// </summary>
        public ObservableCollection<CPhiStrengthFunction> CPhiFunctions
        {
            get
            {
                if (_cPhiFunctions == null)
                {
                    _cPhiFunctions = new ObservableCollection<CPhiStrengthFunction>();
                    _cPhiFunctions.Add(new CPhiStrengthFunction());
                }
                return _cPhiFunctions;
            }
            set
            {
                if (_cPhiFunctions != value)
                {
                    _cPhiFunctions = value;
                    RaisePropertyChanged("CPhiFunctions");
                }
            }
        }

        /// <summary>
        /// Get/set the collection of discrete strength functions.
        /// </summary>
        public ObservableCollection<DiscreteFunctionStrengthFunction> DiscreteFunctions
        {
            get
            {
                if (_discreteFunctions == null)
                {
                    _discreteFunctions = new ObservableCollection<DiscreteFunctionStrengthFunction>();
                    // Rebuilds with the Slide3 subclass, as the constructor does.
                    _discreteFunctions.Add(new Slide3DiscreteFunctionStrengthFunction());
                }
                return _discreteFunctions;
            }
            set
            {
                if (_discreteFunctions != value)
                {
                    _discreteFunctions = value;
                    RaisePropertyChanged("DiscreteFunctions");
                }
            }
        }

        /// <summary>
        /// Get/set the collection of generalized anisotropic strength functions.
        /// </summary>
        public ObservableCollection<GeneralizedAnisotropicStrengthFunction> GeneralizedAnisotropicFunctions
        {
            get
            {
                if (_generalizedAnisotropicFunctions == null)
                {
                    _generalizedAnisotropicFunctions = new ObservableCollection<GeneralizedAnisotropicStrengthFunction>();
                    // Uses the _proj field, which the copy constructor takes from the other
                    // library.
                    _generalizedAnisotropicFunctions.Add(new GeneralizedAnisotropicStrengthFunction(_proj));
                }
                return _generalizedAnisotropicFunctions;
            }
            set
            {
                if (_generalizedAnisotropicFunctions != value)
                {
                    _generalizedAnisotropicFunctions = value;
                    RaisePropertyChanged("GeneralizedAnisotropicFunctions");
                }
            }
        }

        /// <summary>
        /// User defined support
        /// </summary>
        public ObservableCollection<UserDefinedSupport> UserDefinedSupportFunctions
        {
            get
            {
                if (_userDefinedSupportFunctions == null)
                {
                    _userDefinedSupportFunctions = new ObservableCollection<UserDefinedSupport>();
                    // Unlike the constructor, which leaves this collection empty, the rebuild adds
                    // one default support.
                    _userDefinedSupportFunctions.Add(new UserDefinedSupport());
                }
                return _userDefinedSupportFunctions;
            }
            set
            {
                if (_userDefinedSupportFunctions != value)
                {
                    _userDefinedSupportFunctions = value;
                    RaisePropertyChanged("UserDefinedSupportFunctions");
                }
            }
        }

        /// <summary>
        /// Get/set the block model function.
        /// </summary>
        public BlockModelStrengthFunction BlockModelFunction
        {
            get
            {
                if (_blockModelFunction == null)
                {
                    // Creates a new block model function when the field is null; HasBlockModels
                    // reads the field directly to avoid this.
                    _blockModelFunction = new BlockModelStrengthFunction();
                }
                return _blockModelFunction;
            }
            set
            {
                if (_blockModelFunction != value)
                {
                    _blockModelFunction = value;
                    RaisePropertyChanged("BlockModelFunction");
                }
            }
        }

        /// <summary>
        /// Determine if this function library has block models.
        /// </summary>
        /// <returns>True or false</returns>
        public bool HasBlockModels()
        {
            // Reads the field rather than the property, so asking never creates a block model
            // function; a null function or one without blocks gives false.
            return _blockModelFunction != null && _blockModelFunction.ContainsBlocks;
        }

        public DiscreteFunctionStrengthFunction GetDiscreteFunctionByID (string func_id)
        {
            // Where is deferred, so Any and First each enumerate the filtered collection. The
            // first function with a matching UUID is returned, or null when none matches. Going
            // through the property rebuilds a nulled collection, so its default function is what
            // gets searched.
            IEnumerable<DiscreteFunctionStrengthFunction> matches = DiscreteFunctions.Where(f => f.UUID == func_id);
            if (!matches.Any())
            {
                return null;
            }
            return matches.First();
        }
    }
}
