"""Script details read by the compiler through `__script_details__.to_json()`."""

import json


class ScriptDetails:
    _type = None

    def _json_fields(self):
        return {}

    def to_json(self):
        return json.dumps({"$type": self._type, **self._json_fields()})


class IndicatorDetails(ScriptDetails):
    _type = "IndicatorDetails"

    def __init__(self, display_name=""):
        self.display_name = display_name

    def _json_fields(self):
        return {"display_name": self.display_name}


class DrawingDetails(ScriptDetails):
    _type = "DrawingDetails"

    def __init__(self, points_count=0):
        self.points_count = points_count

    def _json_fields(self):
        return {"points_count": self.points_count}
