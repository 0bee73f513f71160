using System;

/// \addtogroup unity
/// @{
/// \addtogroup unity_Core
/// @{

/// \class MonoPInvokeCallbackAttribute
/// \brief
/// Decorate methods you expect to be called back from native code with
/// this attribute and the IL to native generation will still work even
/// with AOT builds (otherwise the marshaling code cannot be precompiled)
/// @note Does nothing in this adapter.
public sealed class MonoPInvokeCallbackAttribute : Attribute
{
    /// \brief
    /// Constructs a new delegate used to marshal parameters to native code.
    /// @param[in]  type    The type whose method passed to API is having its parameters passed in.
    public MonoPInvokeCallbackAttribute(Type type)
    {}
}

/// @}
/// @}
