using System.Collections.Generic;
using System.Linq;

namespace PDFEditor.PDFViewer.FormFields
{
    /// <summary>
    /// Renumbers ZIndex so the given fields come first and the rest keep their relative order after
    /// them.
    /// </summary>
    public class ZIndexSorter
    {
        /// <summary>
        /// Updates the z index for all fields.
        /// </summary>
        /// <param name="fields">The fields.</param>
        /// <param name="first">The field first in z index.</param>
        /// <param name="second">The field second in z index.</param>
        public static void UpdateZIndex(List<IField> fields, IField first, IField second)
        {
            // Indices are dense from zero: with first, second and three others, first gets 0,
            // second 1 and the others 2, 3 and 4.
            int zIndex = 0;
            List<IField> remainders = new List<IField>();
            List<IField> output = new List<IField>();

            for (int i = 0; i < fields.Count; i++)
            {
                remainders.Add(fields[i]);
            }

            if (first != null)
            {
                // Removing first here keeps it out of the reordered remainder, so it is numbered
                // only once.
                remainders.Remove(first);
                first.ZIndex = zIndex++;
                output.Add(first);
            }

            if (second != null)
            {
                remainders.Remove(second);
                second.ZIndex = zIndex++;
                output.Add(second);
            }

            // Sorting uses the old ZIndex values, so it must run before the loop below overwrites
            // them. OrderBy is stable, so ties keep their list order.
            List<IField> ordered = remainders.OrderBy(f => f.ZIndex).ToList();

            for (int i = 0; i < ordered.Count; i++)
            {
                // Continues from the index after the pinned fields, so the remainder never
                // collides with 0 or 1.
                ordered[i].ZIndex = zIndex + i;
                output.Add(ordered[i]);
            }
        }
    }
}
