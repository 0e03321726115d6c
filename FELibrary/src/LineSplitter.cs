using System;
using System.Collections.Generic;
using System.Windows;

namespace FELibrary
{
    /// <summary>
    /// Dient beim Aufbau der finiten Elemente beim Splitten von Strecken zum Ausgleich
    /// </summary>
    class LineSplitter
    {
        /// <summary>
        /// Teilt eine Strecke mit Startpunkt Ao und Endpunkt Ae in numberOfSegments äquidistante Strecken
        /// </summary>
        /// <param name="startPoint">Startpunkt der zu teilenden Strecke</param>
        /// <param name="endPoint">Endpunkt der zu teilenden Strecke</param>
        /// <param name="numberOfSegments">Anzahl der Segmente in die die Strecke geteilt werden soll. Mindestens 1 für "keine Teilung"</param>
        /// <returns>Liste der End- UND Startpunkt einschließenden Teilstücke</returns>
        public static List<Point> SplitLine(Point startPoint, Point endPoint, int numberOfSegments)
        {
            double diffX = endPoint.X - startPoint.X;
            double diffY = endPoint.Y - startPoint.Y;

            // With numberOfSegments 0 the division yields infinity or NaN; callers should pass at
            // least 1.
            double deltaX = diffX / (numberOfSegments);
            double deltaY = diffY / (numberOfSegments);

            List<Point> returnList = new List<Point>();

            // The loop includes both ends, so the list holds numberOfSegments + 1 points.
            for (int i = 0; i <= numberOfSegments; i++)
            {
                double currentPointX = startPoint.X + i * deltaX;
                double currentPointY = startPoint.Y + i * deltaY;

                returnList.Add(new Point(currentPointX, currentPointY));
            }
            return returnList;
           

        }
        /// <summary>
        /// Teilt eine Linie in gleiche Teile, deren Länge maxSegmentLength nicht überschreitet
        /// </summary>
        /// <param name="startPoint">Startpunkt der Geraden</param>
        /// <param name="endPoint">Endpunkt der Geraden</param>
        /// <param name="maxSegmentLength">Maximale Länge eines Segments</param>
        /// <returns>Liste der End- UND Startpunkt einschließenden Teilstücke</returns>
        public static List<Point> SplitLine(Point startPoint, Point endPoint, double maxSegmentLength)
        {
            //Gesamtlänge
            double length = Math.Sqrt(Math.Pow(endPoint.X - startPoint.X, 2) + Math.Pow(endPoint.Y - startPoint.Y, 2));
            // Rounding up keeps every segment at or below maxSegmentLength; example: 5 m with 2 m
            // gives 3 segments of about 1.67 m.
            int segNum = (int)Math.Ceiling(length / maxSegmentLength);
            return SplitLine(startPoint, endPoint,segNum);
        }
    }
}
