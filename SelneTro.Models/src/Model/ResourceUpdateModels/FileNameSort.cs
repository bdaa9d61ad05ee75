using System;
using System.Collections.Generic;

namespace SelneTro.Models.Model.ResourceUpdateModels
{
    /// <summary>
    /// Orders items by a file name taken from each item, in file-name order or its reverse.
    /// </summary>
    public class FileNameSort<T> : IComparer<T>
    {
        #region Fields

        private readonly SortByType _sortType;
        private readonly Func<SortByType, T, string> _getFileName;
        private readonly FileNameComparer _comparer = new FileNameComparer();

        #endregion

        /// <param name="sortType">ascending or descending</param>
        /// <param name="getFileName">file name of an item (given the sort type and the item)</param>
        public FileNameSort(SortByType sortType, Func<SortByType, T, string> getFileName)
        {
            _sortType = sortType;
            _getFileName = getFileName;
        }

        public int Compare(T x, T y)
        {
            var result = _comparer.Compare(_getFileName(_sortType, x), _getFileName(_sortType, y));
            return _sortType == SortByType.Descending ? -result : result;
        }
    }
}
