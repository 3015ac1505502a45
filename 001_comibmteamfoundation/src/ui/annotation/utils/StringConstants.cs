/*
 * Supplies the marker name used when the package registers its marker.
 */
namespace com.ibm.team.foundation.ui.annotation.utils
{
    class StringConstants
    {
        public const string AnnotationMarkerName = "Annotation marker name";
    }
}
