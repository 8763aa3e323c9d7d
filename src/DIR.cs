/// Un type de direction.	
public enum DIR
{
    ///Bord gauche.
    LEFT,
    ///Bord haut.
    TOP,
    ///Bord droit.
    RIGHT,
    ///Bord bas.
    BOTTOM,
    ///Le centre.
    CENTER,
    ///Direction invalide.
    NONE
};
