"""Descriptors declared as class attributes of a script class.

The compiler finds them by the class name `TbDescriptorBase` in their MRO and turns the JSON of
`to_json()` into one property of the generated C# class, named by `_clr_name` and typed by
`property_type` (a C# type name). On a script object a descriptor reads and writes that property
of the script's wrapper, so a value the platform sets on the wrapper is the one the script reads.
"""

import json

# C# property types of the parameter values a script may declare.
_PARAMETER_TYPES = {bool: "bool", int: "int", float: "double", str: "string"}


def _clr_name(name):
    """snake_case attribute name to the PascalCase name of the C# property."""
    return "".join(part[:1].upper() + part[1:] for part in name.split("_") if part)


class NumericRange:
    """Allowed range and step of a numeric parameter."""

    def __init__(self, min_value=0, max_value=2147483647, step=1):
        self.min_value = min_value
        self.max_value = max_value
        self.step = step

    def to_dict(self):
        return {"$type": "NumericRange", "min_value": self.min_value,
                "max_value": self.max_value, "step": self.step}


class TbDescriptorBase:
    _type = None
    property_type = None

    def __init__(self, name=None):
        self.name = name
        self._clr_name = None

    def __set_name__(self, owner, attr_name):
        self.attr_name = attr_name
        self._clr_name = _clr_name(attr_name)
        if self.name is None:
            self.name = self._clr_name

    def __get__(self, obj, owner=None):
        # On a script object the value is the wrapper's property of that name.
        return self if obj is None else getattr(obj._existing, self._clr_name)

    def __set__(self, obj, value):
        setattr(obj._existing, self._clr_name, value)

    def _json_fields(self):
        return {}

    def to_json(self):
        return json.dumps({"$type": self._type, "_clr_name": self._clr_name,
                           "property_type": self.property_type, **self._json_fields()})


class Parameter(TbDescriptorBase):
    """A value the user sets; its C# type follows the type of the default value."""

    _type = "ScriptParameter"

    def __init__(self, default, name=None, group_name=None, description=None,
                 show_in_signature=None, order=None, numeric_range=None):
        super().__init__(name)
        if type(default) not in _PARAMETER_TYPES:
            raise TypeError(f"Parameter type {type(default).__name__} is not supported")
        self.default = default
        self.property_type = _PARAMETER_TYPES[type(default)]
        self.group_name = group_name
        self.description = description
        self.show_in_signature = show_in_signature
        self.order = order
        self.numeric_range = numeric_range

    def _json_fields(self):
        return {"parameter_name": self.name, "group_name": self.group_name,
                "description": self.description, "show_in_signature": self.show_in_signature,
                "order": self.order,
                "numeric_range": self.numeric_range.to_dict() if self.numeric_range else None}


class Plot(TbDescriptorBase):
    """A series of values the indicator plots."""

    _type = "Plot"
    property_type = "PlotSeries"

    def _json_fields(self):
        return {"plot_name": self.name}


class Source(TbDescriptorBase):
    """An input series of the script; the platform sets it (close prices by default)."""

    _type = "Source"
    property_type = "ISeries<double>"

    def _json_fields(self):
        return {"source_name": self.name}
