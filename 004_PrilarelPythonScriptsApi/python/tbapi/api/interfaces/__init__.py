"""Python stand-ins of the platform's .NET interfaces that 004 hands the scripts."""


def _clr(value):
    """The .NET object behind a Python stand-in, as .NET methods take it."""
    return value._existing if isinstance(value, ClrObject) else value


class ClrObject:
    """Gives a Python object the members of the .NET object it wraps (`_existing`)."""

    def __init__(self, _existing=None):
        # An object passed as one of its interfaces shows only that interface's members;
        # pythonnet gives the object itself as __implementation__.
        self._existing = getattr(_existing, "__implementation__", _existing)

    def __getattr__(self, name):
        # Only reached for names the Python class does not define.
        if name == "_existing":
            raise AttributeError(name)
        member = getattr(self._existing, name)
        if not callable(member):
            return member

        # A stand-in passed back (an order to CancelOrder, say) goes as its .NET object.
        def call(*args, **kwargs):
            args = map(_clr, args)
            if not kwargs:
                return member(*args)
            return member(*args, **{key: _clr(value) for key, value in kwargs.items()})

        return call
