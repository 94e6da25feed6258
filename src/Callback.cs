/// <summary>
/// Generic callback delegates taking zero to two arguments; CallbackBool variants return bool.
/// </summary>
public delegate void Callback();
public delegate void Callback<T>(T arg);
public delegate void Callback<T, U>(T arg0, U arg1);
public delegate bool CallbackBool<T>(T arg);
public delegate bool CallbackBool<T, U>(T arg0, U arg1);
