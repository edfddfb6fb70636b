/*
 * Defines an empty CData class and DataUpdateSummary, which sorts model items into create, modify
 * and delete dictionaries keyed by string.
 */
using System.Collections.Generic;

namespace LorroRix.C
{
    public class CData
    {
    }

    public class DataUpdateSummary<T> where T : Model.ModelClientBase
    {
        public Dictionary<string, T> dicCreate = new Dictionary<string, T>();
        public Dictionary<string, T> dicModify = new Dictionary<string, T>();
        public Dictionary<string, T> dicDelete = new Dictionary<string, T>();
    }
}
