"""Class decorators that mark a script class with its kind.

The compiler reads one marker (`__is_indicator__`, `__is_drawing__`, `__is_strategy__`,
`__is_bar_type__`, `__is_tms__`) from each class and, when given, its `__script_details__`.
"""

from tbapi.api.details import IndicatorDetails, DrawingDetails


def _marker(attr_name, details_type=None):
    def decorator(cls=None, /, **details):
        def mark(target):
            setattr(target, attr_name, True)
            if details:
                target.__script_details__ = details_type(**details)
            return target

        # Used bare (@indicator) or with details (@indicator(display_name="SMA")).
        return mark if cls is None else mark(cls)

    return decorator


indicator = _marker("__is_indicator__", IndicatorDetails)
drawing = _marker("__is_drawing__", DrawingDetails)
strategy = _marker("__is_strategy__")
bar_type = _marker("__is_bar_type__")
tms = _marker("__is_tms__")
