/*
 * Presents a sequence as a sequence of another type by passing each element through a converter,
 * lazily and one element at a time. ListWrapper holds the source and the converter. Each
 * enumeration opens a new source enumerator and hands it, with the converter, to
 * ListWrapperEnumerator. That enumerator forwards movement, reset and disposal to the source and
 * converts only when Current is read.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Prometheus.Binding.ReadOnly{

    internal class ListWrapper<TReturn, TInput> : IEnumerable<TReturn>{

        private readonly Func<TInput, TReturn> _convert;

        private readonly IEnumerable<TInput> _inputCollection;

        public ListWrapper(IEnumerable<TInput> inputCollection, Func<TInput, TReturn> convert){
            _inputCollection = inputCollection;
            _convert = convert;
        }

        public IEnumerator<TReturn> GetEnumerator(){
            IEnumerator<TInput> inputEnumerator = _inputCollection.GetEnumerator();
            return new ListWrapperEnumerator<TReturn, TInput>(inputEnumerator, _convert);
        }

        IEnumerator IEnumerable.GetEnumerator(){
            return GetEnumerator();
        }
    }

internal class ListWrapperEnumerator<TReturn, TInput> : IEnumerator<TReturn>{

    private readonly Func<TInput, TReturn> _convert;

    private readonly IEnumerator<TInput> _inputEnumerator;

    public ListWrapperEnumerator(IEnumerator<TInput> inputEnumerator, Func<TInput, TReturn> convert){
        _inputEnumerator = inputEnumerator;
        _convert = convert;
    }

    public void Dispose(){
        _inputEnumerator.Dispose();
    }

    public bool MoveNext(){
        return _inputEnumerator.MoveNext();
    }

    public void Reset(){
        // Reset works only as far as the source enumerator supports it.
        _inputEnumerator.Reset();
    }

    public TReturn Current{
        // The converter runs on every read of Current, so reading it twice for one element
        // converts that element twice.
        get { return _convert.Invoke(_inputEnumerator.Current); }
    }

    object IEnumerator.Current{
        get { return Current; }
    }
}

}
