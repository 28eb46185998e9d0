// Stand-in for the UI suite's collection helper DevExpress.Utils.Deque: a double-ended queue with the members src calls.
using System.Collections;
using System.Collections.Generic;

namespace DevExpress.Utils
{
    public class Deque<T> : IEnumerable<T>
    {
        private readonly LinkedList<T> _items = new LinkedList<T>();

        public void PushBack(T item)
        {
            _items.AddLast(item);
        }

        public void PushFront(T item)
        {
            _items.AddFirst(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
