/*
 * Stores a single editor colour index for the colour provider service, starting at CI_SYSSEL_FG.
 * GetColor returns whatever SetColor last stored.
 */
using Microsoft.VisualStudio.TextManager.Interop;

namespace com.ibm.team.foundation.ui.annotation.marker
{
    class MarkerColorService : IColorProviderService
    {
        COLORINDEX color;

        public MarkerColorService()
            : base()
        {
            color = COLORINDEX.CI_SYSSEL_FG;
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
