/*
 * Declares a COM-visible contract for reading and replacing one text-manager COLORINDEX value,
 * under the color-service GUID.
 */
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.TextManager.Interop;

namespace com.ibm.team.foundation.annotation
{
    [ComVisible(true), Guid("A9110FD5-3E8B-4df5-8E02-AB0D7ACD6AD7")]
    internal interface IColorProviderService
    {
        COLORINDEX GetColor();
        void SetColor(COLORINDEX color);
    }
}
