/*
 * Generic event delegates typed by a sender and up to four arguments. Their parameters are
 * contravariant, so a handler taking a base type can be used where a derived type is expected.
 */
namespace BAT {

	public delegate void TypedEventHandler<in TSender>(TSender sender);

	public delegate void TypedEventHandler<in TSender, in TArgs>(TSender sender, TArgs args);

	public delegate void TypedEventHandler<in TSender, in TArgs0, in TArgs1>(TSender sender, TArgs0 args0, TArgs1 args1);

	public delegate void TypedEventHandler<in TSender, in TArgs0, in TArgs1, in TArgs2>(TSender sender, TArgs0 args0, TArgs1 args1, TArgs2 args2);

	public delegate void TypedEventHandler<in TSender, in TArgs0, in TArgs1, in TArgs2, in TArgs3>(TSender sender, TArgs0 args0, TArgs1 args1, TArgs2 args2, TArgs3 args3);

	/// <summary>
	/// The ref variants leave their argument types invariant because ref parameters cannot be
	/// variant, and they let handlers change the values the raiser sees.
	/// </summary>
	public delegate void TypedRefEventHandler<in TSender, TArgs>(TSender sender, ref TArgs args);

	public delegate void TypedRefEventHandler<in TSender, TArgs0, TArgs1>(TSender sender, ref TArgs0 args0, ref TArgs1 args1);

	public delegate void TypedRefEventHandler<in TSender, TArgs0, TArgs1, TArgs2>(TSender sender, ref TArgs0 args0, ref TArgs1 args1, ref TArgs2 args2);

	public delegate void TypedRefEventHandler<in TSender, TArgs0, TArgs1, TArgs2, TArgs3>(TSender sender, ref TArgs0 args0, ref TArgs1 args1, ref TArgs2 args2, ref TArgs3 args3);

	/// <summary>
	/// Passes the old and the new value together.
	/// </summary>
	public delegate void ValueChangedEventHandler<in TSender, in TValue>(TSender sender, TValue previousValue, TValue newValue);
}
