/*
 * Pairs a boxed time value with a string payload; the constructor stores d in Time and t in data.
 */
using System;

public class CPlaybackEntry
    {
        #region Declarations

        public ValueType Time;
        public String data;

        #endregion
        #region ConstructorAndDestructor implementation


        public CPlaybackEntry(ValueType d, String t)
        {
            this.Time = d;
            this.data = t;
        }

        #endregion
    }
