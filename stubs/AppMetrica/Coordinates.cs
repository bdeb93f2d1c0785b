// Stand-in for the Yandex AppMetrica plug-in's Coordinates (the rest of the plug-in that src uses is in src/).
public class Coordinates
{
    public double Latitude;
    public double Longitude;
}
