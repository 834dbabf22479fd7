/*
 * Typed series classes for Python scripts, each passing default(T) to the base Series<T>: false,
 * 0.0 and 0, while StrSeries passes an empty string rather than null. PythonScript itself has no
 * members.
 */
namespace Prilarel.Python.Scripts.Api
{
    public class PythonScript
    {
    }

    public class BoolSeries : global::Prilarel.Scripts.Api.Series<bool>
    {
        public BoolSeries() : base(default)
        {
        }
    }

    public class FloatSeries : global::Prilarel.Scripts.Api.Series<double>
    {
        public FloatSeries() : base(default)
        {
        }
    }

    public class IntSeries : global::Prilarel.Scripts.Api.Series<int>
    {
        public IntSeries() : base(default)
        {
        }
    }

    public class StrSeries : global::Prilarel.Scripts.Api.Series<string>
    {
        public StrSeries() : base(string.Empty)
        {
        }
    }
}
