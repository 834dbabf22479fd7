"""The order handed to a strategy's `on_order_update` and `on_order_fill_update`."""

from tbapi.api.interfaces import ClrObject


class IOrder(ClrObject):
    """The platform's order, with the members of its .NET object (Id, Action, Status, ...)."""
