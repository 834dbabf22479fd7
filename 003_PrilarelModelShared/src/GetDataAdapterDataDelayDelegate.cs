/*
 * Delegate that returns a TimeSpan delay for an optional data connection id and an instrument
 * type.
 */
using System;
using Prilarel.Core.Enums;

namespace Prilarel.Model.Shared;

public delegate TimeSpan GetDataAdapterDataDelayDelegate(int? dataConnectionId, InstrumentType instrumentType);
