// Stand-in for Easy Save 2's ES2Type: base of the types that write and read their own fields (ES2UserType_*, ES2_Sprite).
using System;

public abstract class ES2Type
{
    public int key;
    public Type type;

    protected ES2Type(Type type)
    {
        this.type = type;
    }

    public abstract void Write(object data, ES2Writer writer);

    public abstract object Read(ES2Reader reader);
}
