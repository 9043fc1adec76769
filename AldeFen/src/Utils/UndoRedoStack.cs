/*
 * Keeps a linear history of UndoRedoObject snapshots with an index to the current one. Entry 0 is
 * the starting state and can never be undone past. Undo and Redo only move the index and return
 * the entry that becomes current. AddAction and Truncate dispose and drop every entry after the
 * index, so the list has no branches. The stack owns its entries: dropped entries are disposed at
 * once, and Dispose releases all remaining ones.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Photomatix.Misc;

namespace AldeFen.Utils
{
    public class UndoRedoStack : IDisposable
    {
        /// <summary>
        /// Index of the current entry in stackList. It starts at 0, the initial state.
        /// </summary>
        int listPointer;
        List<UndoRedoObject> stackList;

        public bool CanUndo
        {
            get
            {
                // A single entry means there is only the starting state, so there is nothing to
                // undo.
                return stackList != null && stackList.Count > 1 && listPointer > 0;
            }
        }

        public bool CanRedo
        {
            get
            {
                // For example, with 4 entries, index 1 can redo but index 3 cannot.
                return stackList != null && stackList.Count > 1 && listPointer < (stackList.Count - 1);
            }
        }

        /// <summary>
        /// The given object becomes entry 0 and the current action.
        /// </summary>
        public UndoRedoStack(UndoRedoObject initStack)
        {
            stackList = new List<UndoRedoObject>();
            stackList.Add(initStack);
        }

        /// <summary>
        /// The wrapper gets empty undo text and null redo text, and it takes a new reference to the
        /// photo's buffer.
        /// </summary>
        public UndoRedoStack(PhotoImage initialPhoto) :
            this(new UndoRedoObject(string.Empty, initialPhoto))
        {
        }

        public UndoRedoObject CurrentAction
        {
            get
            {
                return stackList[listPointer];
            }
        }

        public UndoRedoObject NextAction
        {
            get
            {
                if (CanRedo)
                    return stackList[listPointer + 1];
                else
                    return null;
            }
        }

        public UndoRedoObject PreviousAction
        {
            get
            {
                if (CanUndo)
                    return stackList[listPointer - 1];
                else
                    return null;
            }
        }

        /// <summary>
        /// An index out of range returns null instead of throwing.
        /// </summary>
        public UndoRedoObject GetActionAtIndex(int idx)
        {
            if (idx >= 0 && idx < stackList.Count)
            {
                return stackList[idx];
            }
            else
                return null;
        }

        private void RemoveRedoActions()
        {
            // Each entry is disposed before removal so that its image and buffer are released, not
            // just unlinked.
            while (listPointer + 1 < stackList.Count)
            {
                stackList[listPointer + 1].Dispose();
                stackList.RemoveAt(listPointer + 1);
            }
        }

        /// <summary>
        /// For example, with 5 entries, Truncate(2) leaves entries 0 to 2 with index 2 current. An
        /// index out of range does nothing.
        /// </summary>
        public void Truncate(int idx)
        {
            if (idx >= 0 && idx < stackList.Count)
            {
                listPointer = idx;
                RemoveRedoActions();
            }
        }

        public void AddAction(UndoRedoObject action)
        {
            // With 4 entries and index 1, entries 2 and 3 are disposed, the new action lands at 2,
            // and the index becomes 2.
            bool addToEnd = listPointer == stackList.Count - 1;

            if (!addToEnd)
            {
                // remove all actions in the list that come 
                // after the current list pointer element
                RemoveRedoActions();
            }

            stackList.Add(action);
            listPointer++;
        }

        public UndoRedoObject Undo()
        {
            if (CanUndo)
            {
                // Pre-decrement returns the entry that is now current, which is the state to
                // restore.
                return stackList[--listPointer];
            }

            return null;
        }

        public UndoRedoObject Redo()
        {
            if (CanRedo)
            {
                // Pre-increment moves to the next entry and returns it as the state to reapply.
                return stackList[++listPointer];
            }

            return null;
        }

        /// <summary>
        /// Disposes every entry, including the initial one. Afterwards stackList is null, so
        /// members that index it must not be called.
        /// </summary>
        public void Dispose()
        {
            while (stackList.Count > 0)
            {
                UndoRedoObject uro = stackList[0];
                if (uro != null)
                    uro.Dispose();
                stackList.RemoveAt(0);
            }

            stackList = null;
        }

        /// <summary>
        /// One history step: menu texts, an optional photo, a pixel buffer with its size, and an
        /// arbitrary tag.
        /// </summary>
        public class UndoRedoObject : IDisposable
        {
            public string UndoText { get; set; }
            public string RedoText { get; set; }
            public PhotoImage StepImage { get; set; }
            public PBuffer ImageBuffer { get; set; }
            public Size ImageSize { get; set; }

            public object Tag { get; set; }

            /// <summary>
            /// Give parameters for redo and undo menu items to be set accordingly,
            /// and the PhotoImage object holding the step data changed by the action.
            /// </summary>
            /// <param name="undoText">The text for undo menu item</param>
            /// <param name="redoText">The text for redo menu item</param>
            /// <param name="img">The step PhotoImage</param>
            /// <param name="tag">An object that can be attached</param>
            public UndoRedoObject(string undoText, string redoText, PhotoImage img, PBuffer imgBuff, Size imgSize, object tag)
            {
                UndoText = undoText;
                RedoText = redoText;
                StepImage = img;

                // A given buffer is stored as is. Without one, the photo must be non-null, because
                // its buffer and size are taken instead.
                if (imgBuff != null)
                {
                    ImageBuffer = imgBuff;
                    ImageSize = imgSize;
                }
                else
                {
                    // Stores a new reference from the photo's buffer, which is disposed separately
                    // from the photo in Dispose.
                    ImageBuffer = StepImage.ImageBuffer.GetNewRef();
                    ImageSize = StepImage.Size;
                }

                Tag = tag;
            }

            public UndoRedoObject(string undoText, string redoText, PhotoImage img, object tag) :
                this(undoText, redoText, img, null, Size.Empty, tag)
            {
            }

            public UndoRedoObject(string undoText, string redoText, PhotoImage img) : 
                this(undoText, redoText, img, null)
            {
            }

            /// <summary>
            /// There is no photo here, so imgBuff must be non-null to avoid the fallback that reads
            /// StepImage.
            /// </summary>
            public UndoRedoObject(string undoText, string redoText, PBuffer imgBuff, Size imgSize) :
                this(undoText, redoText, null, imgBuff, imgSize, null)
            {
            }

            public UndoRedoObject(string undoText, PhotoImage img) :
                this(undoText, null, img, null)
            {
            }

            /// <summary>
            /// Releases both the step photo and the buffer reference this object holds. Null
            /// members are skipped.
            /// </summary>
            public void Dispose()
            {
                if (StepImage != null)
                    StepImage.Dispose();
                if (ImageBuffer != null)
                    ImageBuffer.Dispose();
            }
        }
    }
}
