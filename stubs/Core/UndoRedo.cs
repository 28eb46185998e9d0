// Stand-in for the framework's undo/redo machinery in namespace RFC: undoable actions and a manager that runs, undoes and redoes them.

using System.Collections.Generic;

namespace RFC
{
    /// <summary>
    /// An action that can be done and undone. Affects records which parts of the project the action
    /// invalidates (e.g. "Mesh", "Results"); Log holds the message of the last failure.
    /// </summary>
    public abstract partial class UndoableAction
    {
        protected UndoableAction(string name)
        {
            Name = name;
        }

        public string Name { get; set; }
        public Dictionary<string, bool> Affects { get; } = new Dictionary<string, bool>();
        public string Log { get; set; } = "";

        /// <summary>Applies the action; returns whether it succeeded.</summary>
        public virtual bool Do()
        {
            return true;
        }

        /// <summary>Reverts the action; returns whether it succeeded.</summary>
        public virtual bool Undo()
        {
            return true;
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Runs undoable actions for a project: calls the project's pre- and post-actions around Do, keeps the
    /// undo and redo stacks, and tracks whether the last computation is still valid.
    /// </summary>
    public partial class UndoRedoManager
    {
        public enum eComputeValid
        {
            No,
        }

        private readonly Stack<UndoableAction> _undo = new Stack<UndoableAction>();
        private readonly Stack<UndoableAction> _redo = new Stack<UndoableAction>();

        public UndoRedoManager(Project project)
        {
            Project = project;
        }

        public Project Project { get; }
        public eComputeValid IsComputeValid { get; private set; } = eComputeValid.No;

        public void setIsComputeValid(eComputeValid valid)
        {
            IsComputeValid = valid;
        }

        /// <summary>Runs an action; a successful action goes on the undo stack and clears the redo stack.</summary>
        public bool Do(UndoableAction action)
        {
            bool ok = Run(action, false);
            if (ok)
            {
                _undo.Push(action);
                _redo.Clear();
            }
            return ok;
        }

        /// <summary>Undoes the last action; on success it can be redone.</summary>
        public bool Undo()
        {
            if (_undo.Count == 0)
            {
                return false;
            }
            UndoableAction action = _undo.Pop();
            bool ok = Run(action, true);
            if (ok)
            {
                _redo.Push(action);
            }
            return ok;
        }

        /// <summary>Does the last undone action again.</summary>
        public bool Redo()
        {
            if (_redo.Count == 0)
            {
                return false;
            }
            UndoableAction action = _redo.Pop();
            bool ok = Run(action, false);
            if (ok)
            {
                _undo.Push(action);
            }
            return ok;
        }

        private bool Run(UndoableAction action, bool undo)
        {
            Project?.DoPreActions(action);
            bool ok = undo ? action.Undo() : action.Do();
            Project?.DoPostActions(action);
            return ok;
        }
    }
}
