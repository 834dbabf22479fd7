"""The base classes that script classes derive from, one per kind.

The platform creates a script through its C# wrapper, which passes itself as `_existing`. A script
created in Python (an indicator inside a strategy, say) gets its wrapper from the package's
assembly while `INSTANTIATION_ENABLED` is "1". The wrapper's public members are the script's
(`self.Bars`, `self.ExecuteMarketOrder(...)`); the callbacks below do nothing until overridden.
"""

import os
import sys

from tbapi.api.descriptors import Parameter
from tbapi.api.interfaces import ClrObject


def _interop():
    import clr
    clr.AddReference("Prilarel.Python.Scripts.Api")
    from Prilarel.Python.Scripts.Api import PythonInteropService
    return PythonInteropService


class ScriptBase(ClrObject):
    def __init__(self, _existing=None):
        created = _existing is None and os.environ.get("INSTANTIATION_ENABLED") == "1"
        if created:
            module_file = sys.modules[type(self).__module__].__file__
            _existing = _interop().CreateWrapperInstance(module_file, type(self).__name__, self)
        super().__init__(_existing)
        if _existing is not None:
            # The defaults live here; the platform may set other values on the wrapper later.
            for klass in reversed(type(self).__mro__):
                for descriptor in vars(klass).values():
                    if isinstance(descriptor, Parameter):
                        setattr(_existing, descriptor._clr_name, descriptor.default)
        if created:
            _interop().TryInvokePostInit(_existing)

    def initialize(self):
        pass

    def on_destroy(self):
        pass


class Indicator(ScriptBase):
    def calculate(self, index):
        pass

    def on_render(self, context):
        pass


class Drawing(ScriptBase):
    def set_point(self, x_data_value, y_data_value, index):
        pass

    def on_created(self):
        pass

    def on_render(self, context):
        pass


class Strategy(ScriptBase):
    def on_tick(self):
        pass

    def on_bar(self, index):
        pass

    def on_bar_update(self):
        pass

    def on_position_update(self):
        pass

    def on_order_fill_update(self, order):
        pass

    def on_order_update(self, order):
        pass

    def on_shutdown(self):
        pass


class BarType(ScriptBase):
    def on_data_point(self, bar):
        pass


class TradeManagementStrategy(ScriptBase):
    def on_bar_update(self):
        pass

    def on_entry_order(self, order):
        pass

    def on_order_update(self, order):
        pass

    def on_shutdown(self):
        pass
