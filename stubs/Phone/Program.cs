// The start of the phone stand-in: starts the app on the phone, prints its screen, then takes one
// command a line from standard input (type, tap, answer, pick, scan, deny, allow) to its end,
// printing the screen after each.
using System;
using Phone;

var phone = new PhoneHost();
Console.Write(phone.Screen);
string line;
while ((line = Console.ReadLine()) != null)
{
    if (line.Trim().Length == 0)
    {
        continue;
    }
    Console.WriteLine("> " + line);
    try
    {
        phone.Do(line);
    }
    catch (ArgumentException e)
    {
        Console.WriteLine(e.Message);
    }
    Console.Write(phone.Screen);
}
