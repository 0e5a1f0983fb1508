public delegate R Fn<R>();
public delegate R Fn<A, R>(A a);
public delegate R Fn<A, B, R>(A a, B b);
public delegate R Fn<A, B, C, D, R>(A a, B b, C c, D d);
public delegate void Act();
public delegate void Act<A>(A a);
public delegate void Act<A, B>(A a, B b);
public delegate void Act<A, B, C>(A a, B b, C c);
