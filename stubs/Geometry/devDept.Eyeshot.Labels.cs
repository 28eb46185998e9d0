// Stand-in for the outside library namespace devDept.Eyeshot.Labels: a plain replacement written from its callers in src/.

using System;

namespace devDept.Eyeshot.Labels
{
    public partial class TextOnly
    {
    }

}
