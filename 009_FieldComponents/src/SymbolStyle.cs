/*
 * Symbol shapes by integer code; the advanced symbol component casts its Style input to this type.
 */
namespace FieldComponents
{
    public enum SymbolStyle
    {
        Square_open = 0,
        Square_closed=1,
        Square_cross=2,
        Circle_open=4,
        Circle_closed=5,
        Circle_cross=6,
        Cross=3,
        Triangle=7,
        Heart=8,
        Chevron=9,
        Clover=10,
        Tag=11,
        Asterisk=12,
        Pin=13,
        Arrow_tail=14,
        Arrow_tip=15   
    }
}
