"""The drawing context handed to `on_render` of indicators and drawings."""

from tbapi.api.interfaces import ClrObject


class IDrawingContext(ClrObject):
    """The platform's drawing context: RenderSize, MeasureText, DrawLine, DrawText, ..."""
