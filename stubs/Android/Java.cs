// Stand-in for the Android host: the Java.* / Javax.* types of Mono.Android the app uses (plus namespace markers).
namespace Java.Lang
{
    public interface ICharSequence { }

    public class Object
    {
        public static implicit operator Object(int value) => new BoxedValue(value);
    }

    public sealed class String : Object, ICharSequence
    {
        readonly string value;
        public String(string value) { this.value = value ?? ""; }
        public override string ToString() => value;
    }

    internal sealed class BoxedValue : Object
    {
        internal readonly object Value;
        internal BoxedValue(object value) { Value = value; }
        public override string ToString() => Value?.ToString() ?? "";
    }
}

// Namespaces the app imports without using any type from them.
namespace Java.Lang.Ref { public static class StandInMarker { } }
namespace Java.Interop { public static class StandInMarker { } }
namespace Java.IO { public static class StandInMarker { } }
namespace Java.Util { public static class StandInMarker { } }
namespace Java.Math { public static class StandInMarker { } }
namespace Java.Security { public static class StandInMarker { } }
namespace Java.Security.Spec { public static class StandInMarker { } }
namespace Javax.Crypto { public static class StandInMarker { } }
namespace Javax.Crypto.Spec { public static class StandInMarker { } }
