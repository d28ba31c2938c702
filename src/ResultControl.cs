/*
 * Keeps one counter record per judgement grade for a play result; Open creates them in NOTE_TYPE
 * order and ClearNoteList resets them. Open must run before ClearNoteList, because NoteList is
 * null until then and again after Close.
 */
using Ext.Collection.AntiGC;
using System;

namespace Quaretra
{
    public class ResultControl
    {
        #region TYPE

        public enum NOTE_TYPE
        {
            SuperPerfect,
            Perfect,
            Good,
            Miss,
            /// <summary>
            /// Not a grade: its value, 4, is the number of grades and sets the size of NoteList.
            /// </summary>
            MaxNum,
        }

        #endregion

        #region CLASS

        public class Note
        {
            /// <summary>
            /// Index is the NOTE_TYPE value as an int; Count and IsBest start cleared.
            /// </summary>
            public Note(int index)
            {
                this.Index = index;
                this.Count = 0;
                this.IsBest = false;
            }

            public int Index
            {
                get;
                private set;
            }

            public string NoteURL
            {
                get;
                private set;
            }

            public string NotePath
            {
                get;
                private set;
            }

            public int Count
            {
                get;
                set;
            }

            public bool IsBest
            {
                get;
                set;
            }
        }

        #endregion

        #region METHOD_STATIC

        public static void ClearNoteList()
        {
            for (int i = 0; i < NoteList.Count; ++i)
            {
                Note note = NoteList[i];
                note.Count = 0;
                note.IsBest = false;
            }

            // Sorting by Index puts position i back to the note for NOTE_TYPE i, whatever order
            // other code left the list in.
            NoteList.Sort(SortNoteList);
        }

        private static int SortNoteList(Note l, Note r)
        {
            return l.Index > r.Index ? 1 : l.Index < r.Index ? -1 : 0;
        }

        #endregion

        #region PROPERTY_STATIC

        public static FastArray<Note> NoteList
        {
            get;
            private set;
        }

        public static bool IsOpened
        {
            get;
            private set;
        }

        #endregion

        #region METHOD_STATIC

        // 열기
        public static void Open()
        {
            Close();

            IsOpened = true;
            NoteList = new FastArray<Note>((int)NOTE_TYPE.MaxNum);

            // Adds notes 0 to 3, one for each grade before MaxNum, so NoteList[(int)type] finds
            // each grade's note.
            for (int i = 0, iEnd = (int)NOTE_TYPE.MaxNum; i < iEnd; ++i)
            {
                Note note = new Note(i);
                NoteList.Add(note);
            }
        }

        // 닫기
        public static void Close()
        {
            if (IsOpened)
            {
                IsOpened = false;
                NoteList = null;
            }
        }

        #endregion
    }
}
