/*
 * Contract for a zoomable view of a PhotoImage that maps mouse positions to image coordinates and
 * raises mouse-move events.
 */
using System.Drawing;

namespace AldeFen
{
    public interface IDisplayableImage
    {
        event System.Windows.Forms.MouseEventHandler ImageMouseMove;

        Point GetImagePoint(Point mousePoint);

        float ZoomFactor { get; set; }

        PhotoImage Photo { get; }

        void ZoomTo(float factor);
    }
}
