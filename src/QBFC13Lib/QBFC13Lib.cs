/*
 * Declares managed views of dual COM interfaces, so .NET code can build requests and read results
 * by calling through runtime-supplied stubs rather than managed method bodies. Data moves through
 * chains of objects: a container hands out child interfaces such as lists, references or typed
 * value holders, and the caller reaches the actual bool, double, date or enum only by calling
 * GetValue or SetValue on that holder. List interfaces pair Count with GetAt for reading and offer
 * Append for adding. The runtime matches each interface by its Guid and each member by its DispId
 * when called late-bound, and declaration order fixes the vtable layout, so none of these should
 * be changed or reordered.
 */
namespace QBFC13Lib
{
  using System;
  using System.Runtime.CompilerServices;
  using System.Runtime.InteropServices;

  /// <summary>
  /// Adds one level of indirection: the sales order line is not returned directly by the list's
  /// Append but reached through the SalesOrderLineAdd getter on this wrapper.
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("DF330231-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier]
  public interface IORSalesOrderLineAdd : IQBBase
  {
    /// <summary>
    /// The property and its get accessor carry the same DispId, 4; late-bound callers look the
    /// member up by that number, so the two must stay equal.
    /// </summary>
    [DispId(4)]
    ISalesOrderLineAdd SalesOrderLineAdd { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  /// <summary>
  /// Exposes only Append here, so managed code can add entries through this interface but cannot
  /// count or index them.
  /// </summary>
  [ComImport, Guid("DF331046-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IORSalesOrderLineAddList : IQBBase
  {
    /// <summary>
    /// Takes no arguments: the caller gets an entry object back and fills it through its own
    /// properties instead of passing a prepared one in.
    /// </summary>
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
    IORSalesOrderLineAdd Append();
  }

  /// <summary>
  /// Same wrapper pattern as IORSalesOrderLineAdd above, but for sales receipt lines and under its
  /// own Guid, so the two are not interchangeable even though their shapes match.
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("DF330236-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier]
  public interface IORSalesReceiptLineAdd : IQBBase
  {
    [DispId(4)]
    ISalesReceiptLineAdd SalesReceiptLineAdd { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("DF331170-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IORSalesReceiptLineAddList : IQBBase
  {
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
    IORSalesReceiptLineAdd Append();
  }

  /// <summary>
  /// Offers two getters, DispId 4 and 5, each returning a different terms interface; nothing in
  /// this declaration picks between them, so callers decide which one to read.
  /// </summary>
  [ComImport, Guid("DF330452-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IORTermsRet : IQBBase
  {
    [DispId(4)]
    IStandardTermsRet StandardTermsRet { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(5)]
    IDateDrivenTermsRet DateDrivenTermsRet { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("DF331099-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IORTermsRetList : IQBBase
  {
    /// <summary>
    /// Reading a whole list means looping on Count and calling GetAt for each index; the valid
    /// index range is set by the COM object, not checked on the managed side.
    /// </summary>
    [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
    IORTermsRet GetAt(int index);

    [DispId(5)]
    int Count { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
  }

  /// <summary>
  /// Has the same single member and DispId as IORTxnQuery below, yet the Guids differ, so casting
  /// an object of one to the other fails.
  /// </summary>
  [ComImport, Guid("DF330234-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IORTxnNoAccountQuery : IQBBase
  {
    [DispId(5)]
    IBSTRList RefNumberList { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("DF330229-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IORTxnQuery : IQBBase
  {
    [DispId(5)]
    IBSTRList RefNumberList { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  /// <summary>
  /// Unlike the other interfaces here it does not extend IQBBase and has a single method at DispId
  /// 1, returning a 16-bit short rather than a wrapper object.
  /// </summary>
  [ComImport, TypeIdentifier, Guid("C5DA5134-D465-44FF-BB78-0B07C0462E39"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IObjectType
  {
    [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    short GetValue();
  }

  /// <summary>
  /// Every property returns a holder, not a raw value; to learn whether a method is active, a
  /// caller reads IsActive and then calls GetValue on the returned IQBBoolType.
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier, Guid("DF330684-953C-4813-BAEC-F65DDBBFEB5B")]
  public interface IPaymentMethodRet : IQBBase
  {
    [DispId(4)]
    IQBIDType ListID { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// DispIds here jump from 4 to 8 and 9; late binding uses these exact numbers, so they must not
    /// be renumbered to close the gap.
    /// </summary>
    [DispId(8)]
    IQBStringType Name { [DispId(8), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(9)]
    IQBBoolType IsActive { [DispId(9), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, TypeIdentifier, Guid("DF331139-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IPaymentMethodRetList : IQBBase
  {
    [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
    IPaymentMethodRet GetAt(int index);

    [DispId(5)]
    int Count { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
  }

  [ComImport, Guid("DF330104-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IPreferencesQuery : IQBBase
  {
    /// <summary>
    /// Getter only; the list is read or changed through the returned IBSTRList, never assigned.
    /// </summary>
    [DispId(4)]
    IBSTRList IncludeRetElementList { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("DF330770-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IPriceLevels : IQBBase
  {
    /// <summary>
    /// Both flags come back as IQBBoolType holders, so reading either one takes two COM calls: the
    /// getter, then GetValue.
    /// </summary>
    [DispId(4)]
    IQBBoolType IsUsingPriceLevels { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(5)]
    IQBBoolType IsRoundingSalesPriceUp { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier, Guid("DF330918-953C-4813-BAEC-F65DDBBFEB5B")]
  public interface IPurchasesAndVendorsPreferences : IQBBase
  {
    [DispId(4)]
    IQBBoolType IsUsingInventory { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// Returns an IQBIntType holder rather than an int, matching the holder pattern of the boolean
    /// properties beside it.
    /// </summary>
    [DispId(5)]
    IQBIntType DaysBillsAreDue { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(6)]
    IQBBoolType IsAutomaticallyUsingDiscounts { [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    /// <summary>
    /// Returns the generic IQBBaseRef declared below, so the account is read through its ListID and
    /// FullName holders.
    /// </summary>
    [DispId(7)]
    IQBBaseRef DefaultDiscountAccountRef { [DispId(7), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  /// <summary>
  /// Typed holders that extend IBasicPropertyType in this file use DispId 5 for SetValue and 6 for
  /// GetValue; this one carries a double in both directions.
  /// </summary>
  [ComImport, TypeIdentifier, Guid("A32EDA93-C2C7-4457-B01D-D1001F7849E1"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IQBAmountType : IBasicPropertyType
  {
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(double val);

    /// <summary>
    /// Attribute order inside the brackets does not matter; the DispId value, 6, is what binds this
    /// to the COM getter.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
    double GetValue();
  }

  /// <summary>
  /// A reference exposes two identifying holders, ListID and FullName, each read through its own
  /// interface.
  /// </summary>
  [ComImport, Guid("80771AA1-3C1B-4288-A52B-123FC735A11A"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IQBBaseRef : IQBBase
  {
    [DispId(4)]
    IQBIDType ListID { [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }

    [DispId(5)]
    IQBStringType FullName { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)] get; }
  }

  [ComImport, Guid("E0D84652-0523-4D78-A3B0-0276E26E9604"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IQBBaseRefList : IQBBase
  {
    /// <summary>
    /// Indexed read; pair with Count, since GetAt itself gives no bounds information to managed
    /// code.
    /// </summary>
    [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(4)]
    IQBBaseRef GetAt(int index);

    [DispId(5)]
    int Count { [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }

    /// <summary>
    /// Unlike the add-only lists above, this one supports reading and appending through one
    /// interface, with Append at DispId 6 after GetAt at 4 and Count at 5.
    /// </summary>
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] [return: MarshalAs(UnmanagedType.Interface)]
    IQBBaseRef Append();
  }

  [ComImport, Guid("49F6520C-9BA9-48F0-8B0B-F28C451DAEEE"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IQBBoolType : IBasicPropertyType
  {
    /// <summary>
    /// SetValue and GetValue carry a managed bool; the runtime converts it to and from the COM
    /// boolean form at the call boundary.
    /// </summary>
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(bool val);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
    bool GetValue();
  }

  [ComImport, Guid("249D6278-7966-488E-A5ED-B02BD9004D58"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IQBDateTimeType : IBasicPropertyType
  {
    /// <summary>
    /// Takes an extra asDateOnly flag beyond the value, unlike IQBDateType.SetValue below; both
    /// arguments are passed straight through to the COM method.
    /// </summary>
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(DateTime val, bool asDateOnly);

    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    DateTime GetValue();
  }

  [ComImport, Guid("07854CBB-01EF-4DF1-A92E-78CEC69FEFE9"), TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IQBDateType : IBasicPropertyType
  {
    /// <summary>
    /// Accepts a DateTime with no extra flag, so any time-of-day handling is left to the COM side.
    /// </summary>
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(DateTime val);

    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
    DateTime GetValue();
  }

  /// <summary>
  /// Only SetValue is declared, so managed code can write this enum value but has no way to read it
  /// back through this interface.
  /// </summary>
  [ComImport, TypeIdentifier, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("DF330485-953C-4813-BAEC-F65DDBBFEB5B")]
  public interface IQBENAVSStreetType : IBasicPropertyType
  {
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(ENAVSStreet val);
  }

  /// <summary>
  /// Write-only in the same way as IQBENAVSStreetType, at the same DispId 5.
  /// </summary>
  [ComImport, Guid("DF330486-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IQBENAVSZipType : IBasicPropertyType
  {
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(ENAVSZip val);
  }

  /// <summary>
  /// Only GetValue is declared, at DispId 6, so this holder is read-only from managed code.
  /// </summary>
  [ComImport, Guid("DF330620-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IQBENAgingReportBasisType : IBasicPropertyType
  {
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    ENAgingReportBasis GetValue();
  }

  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier, Guid("DF330764-953C-4813-BAEC-F65DDBBFEB5B")]
  public interface IQBENAssignClassesToType : IBasicPropertyType
  {
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    ENAssignClassesTo GetValue();
  }

  /// <summary>
  /// Read-only enum holder; the returned ENCalculateChargesFrom value comes back across the COM
  /// boundary as an enum.
  /// </summary>
  [ComImport, TypeIdentifier, Guid("DF330566-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IQBENCalculateChargesFromType : IBasicPropertyType
  {
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    ENCalculateChargesFrom GetValue();
  }

  /// <summary>
  /// Write-only enum holder following the DispId 5 SetValue convention.
  /// </summary>
  [ComImport, Guid("DF330487-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier]
  public interface IQBENCardSecurityCodeMatchType : IBasicPropertyType
  {
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(ENCardSecurityCodeMatch val);
  }

  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier, Guid("DF330591-953C-4813-BAEC-F65DDBBFEB5B")]
  public interface IQBENFirstDayOfWeekType : IBasicPropertyType
  {
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    ENFirstDayOfWeek GetValue();
  }

  /// <summary>
  /// Read-only; the returned ENIsTrackingSerialOrLotNumber is an enum value, not a bool, despite
  /// the "Is" prefix in the name.
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), TypeIdentifier, Guid("DF330528-953C-4813-BAEC-F65DDBBFEB5B")]
  public interface IQBENIsTrackingSerialOrLotNumberType : IBasicPropertyType
  {
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    ENIsTrackingSerialOrLotNumber GetValue();
  }

  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("DF330804-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier]
  public interface IQBENPaySalesTaxType : IBasicPropertyType
  {
    [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    ENPaySalesTax GetValue();
  }

  /// <summary>
  /// Write-only enum holder; there is no matching GetValue here to confirm what was set.
  /// </summary>
  [ComImport, InterfaceType(ComInterfaceType.InterfaceIsDual), Guid("DF330488-953C-4813-BAEC-F65DDBBFEB5B"), TypeIdentifier]
  public interface IQBENPaymentStatusType : IBasicPropertyType
  {
    [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
    void SetValue(ENPaymentStatus val);
  }

  /// <summary>
  /// Read-only enum holder, the last in the set, again using DispId 6 for GetValue.
  /// </summary>
  [ComImport, TypeIdentifier, Guid("DF330621-953C-4813-BAEC-F65DDBBFEB5B"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
  public interface IQBENSummaryReportBasisType : IBasicPropertyType
  {
    [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(6)]
    ENSummaryReportBasis GetValue();
  }
}
