/*
 * Holds one COLORINDEX for IColorProviderService, starting at CI_CYAN; GetColor returns whatever
 * SetColor last stored, without checks or notification.
 */
using Microsoft.VisualStudio.TextManager.Interop;

using com.ibm.team.scm.common;
using com.ibm.team.foundation.core.utils;
using com.ibm.team.foundation.ui.util;

namespace com.ibm.team.foundation.annotation.marker
{
    class MarkerColorService : IColorProviderService
    {
        private COLORINDEX color;
        public MarkerColorService()
        {
            color = COLORINDEX.CI_CYAN;
        }

        public COLORINDEX GetColor()
        {
            return color;
        }

        public void SetColor(COLORINDEX color)
        {
            this.color = color;
        }
    }
}
