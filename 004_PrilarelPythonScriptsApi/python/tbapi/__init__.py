"""The Python side of the Prilarel scripting API that script packages import."""

from tbapi.api.decorators import indicator, drawing, strategy, bar_type, tms
from tbapi.api.descriptors import TbDescriptorBase, NumericRange, Parameter, Plot, Source
from tbapi.api.details import IndicatorDetails, DrawingDetails
from tbapi.api.bases import Indicator, Drawing, Strategy, BarType, TradeManagementStrategy
