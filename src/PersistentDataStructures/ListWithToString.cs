/*
 * A List whose ToString wraps each element in parentheses inside brackets. Elements 1 and 2 give
 * "[(1)(2)]", an empty list gives "[]", and a null element makes item.ToString() throw.
 */
using System.Collections.Generic;
using System.Text;

namespace PersistentDataStructures {
    public class ListWithToString<T> : List<T> {
        public ListWithToString() : base() { }

        public override string ToString() {
            StringBuilder retVal = new StringBuilder();
            retVal.Append("[");
            foreach(T item in this) {
                retVal.Append("(");
                retVal.Append(item.ToString());
                retVal.Append(")");
            }
            retVal.Append("]");

            return retVal.ToString();
        }
    }
}
