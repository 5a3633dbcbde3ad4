namespace Cynorix { }
