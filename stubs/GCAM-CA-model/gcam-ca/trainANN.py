# Stand-in of the GCAM-CA model's trainANN.py <sampledata> <output>: "trains" on
# <output>/samplepoint.csv by taking each land-use code's share of the sample points,
# written to <output>/train_model.m.
import collections
import csv
import os
import sys

output = sys.argv[2]
with open(os.path.join(output, 'samplepoint.csv')) as f:
    codes = [int(row['landuse']) for row in csv.DictReader(f)]
shares = collections.Counter(codes)
with open(os.path.join(output, 'train_model.m'), 'w') as out:
    out.write('%% land-use shares of %d sample points\n' % len(codes))
    for code in sorted(shares):
        out.write('share(%d) = %g;\n' % (code, float(shares[code]) / len(codes)))
