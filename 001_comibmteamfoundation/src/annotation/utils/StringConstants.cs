/*
 * Holds a single compile-time constant string for an annotation marker name.
 */
namespace com.ibm.team.foundation.annotation.utils
{
    class StringConstants
    {
        public const string AnnotationMarkerName = "Annotation marker name";
    }
}
