// The example's start: reads the commands of DESIGN.md, one a line, and prints the screen.
using System;

Session session = new Session();
string line;
while ((line = Console.ReadLine()) != null) {
    Console.Write(session.Run(line));
}
